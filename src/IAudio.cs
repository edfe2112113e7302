/*
 * Platform hook that plays an audio file given by name.
 */
namespace SOLDETRO;


public interface IAudio
{
    void PlayAudioFile(string fileName);
}
