/*
 * Plays short status sounds. Each method creates a new player through CrossSimpleAudioPlayer and
 * loads a named wav file into it. The two status methods then start playback straight away, and
 * each call gets its own player instance.
 */
using Melreza.Core.Service.Interface;
using Plugin.SimpleAudioPlayer;

namespace Melreza.Core.Service
{
    public class AudioService : IAudioService
    {
        public void MelrezaStatusIsBlocked()
        {
            ISimpleAudioPlayer player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            player.Load("statusblocked.wav");
            player.Play();
        }

        public void MelrezaStatusIsGood()
        {
            ISimpleAudioPlayer player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            player.Load("statusgood.wav");
            player.Play();
        }

        public void Login()
        {
            ISimpleAudioPlayer player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            player.Load("denied.wav");
        }
    }
}
