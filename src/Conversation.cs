/*
 * One message in a thread: the sender text, the message body and its timestamp.
 */
namespace SOLDETRO;

public struct Conversation
{
    public string Who;
    public string Message;
    public DateTime When;

}
