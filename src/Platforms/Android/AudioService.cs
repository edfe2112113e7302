/*
 * Plays a sound file bundled in the app's assets using a MediaPlayer built fresh for each call.
 * Playback starts from the Prepared handler.
 */
using Android.Content;
using Android.Content.Res;
using Android.Media;

namespace SOLDETRO.Platforms.Android
{
    public class AudioService : IAudio
    {
        public AudioService()
        {

        }
        public void PlayAudioFile(string fileName)
        {

            MediaPlayer player = new MediaPlayer();
            AssetFileDescriptor fd = global::Android.App.Application.Context.Assets.OpenFd(fileName);
            player.Prepared += (s, e) =>
            {
                player.Start();
            };
            // Offset and length are needed because an asset descriptor points at a slice of the
            // packaged app file, not a standalone file.
            player.SetDataSource(fd.FileDescriptor, fd.StartOffset, fd.Length);
            player.Prepare();
        }
    }
}
