/*
 * Platform contract that speaks the given text asynchronously.
 */
using System.Threading.Tasks;

namespace SOLDETRO.Services
{
    public interface ITextToSpeechService
    {
        Task SpeakAsync(string text);
       }
}
