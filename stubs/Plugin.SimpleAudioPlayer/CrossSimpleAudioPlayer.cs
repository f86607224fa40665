// Stand-in for the Xam.Plugin.SimpleAudioPlayer package: a player for a device without a speaker.
namespace Plugin.SimpleAudioPlayer
{
    public static class CrossSimpleAudioPlayer
    {
        /// <summary>
        /// The name of the last sound played by any player; null until one is played.
        /// </summary>
        public static string LastPlayed { get; internal set; }

        public static ISimpleAudioPlayer CreateSimpleAudioPlayer()
        {
            return new SimpleAudioPlayerImplementation();
        }
    }

    public interface ISimpleAudioPlayer
    {
        bool Load(string fileName);

        void Play();
    }

    /// <summary>
    /// Nothing is heard: a load only keeps the file name and a play records it as the last played.
    /// </summary>
    internal class SimpleAudioPlayerImplementation : ISimpleAudioPlayer
    {
        private string _fichier;

        public bool Load(string fileName)
        {
            _fichier = string.IsNullOrEmpty(fileName) ? null : fileName;
            return _fichier != null;
        }

        public void Play()
        {
            if (_fichier != null)
            {
                CrossSimpleAudioPlayer.LastPlayed = _fichier;
            }
        }
    }
}
