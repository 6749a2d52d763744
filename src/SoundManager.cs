/*
 * Wraps an XACT audio engine, wave bank and sound bank as a lazily created singleton. When
 * IsDeployed is false, the constructor loads nothing and Get returns null, so callers check
 * IsDeployed before using it. Effects and music both play through DoSFX, which records the latest
 * cue for each name so StopSFX can stop it. Update must be called regularly to pump the engine.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

/// <summary>
/// Manage sound using XACT
/// </summary>
/// 
namespace Peldaro
{
    public class SoundManager
    {
        static SoundManager instance = null;
        public static bool IsDeployed = true;
        private SoundManager() // Constructeur
        {
            if (IsDeployed)
            {
                // The project, wave bank and sound bank files are loaded from Content/Sound. The
                // banks take the engine as an argument, so the engine is created first.
                this.audioEngine = new AudioEngine("Content/Sound/RynthSoundProject.xgs");
                this.waveBank = new WaveBank(audioEngine, "Content/Sound/RynthWaveBank1.xwb");
                this.soundBank = new SoundBank(audioEngine, "Content/Sound/RynthSoundBank1.xsb");

                this.categoryDefault = audioEngine.GetCategory("Default");//Precisely one of our declared Catgeories
                // The Default category runs at twice the Music category's volume.
                this.categoryDefault.SetVolume(SFX_VOLUME);

                this.categoryMusic = audioEngine.GetCategory("Music");//Precisely one of our declared Catgeories
                this.categoryMusic.SetVolume(MUSIC_VOLUME);

            }
        }

        public static SoundManager Get() // Singleton
        {
            if(instance == null)
            {
                // The instance is created even when audio is not deployed; Get then hides it by
                // returning null.
                instance = new SoundManager();
            }
            if (IsDeployed)
                return instance;
            else
                return null;
        }
        public void Update()
        {
            // XACT needs the engine updated regularly for cues to advance; the menu and score
            // screens call this every frame.
            this.audioEngine.Update();
        }

        public Cue CreateCue(string CueName)
        {
            // Returns a new cue that has not been played. The caller plays it, and StopSFX does
            // not track it.
            return soundBank.GetCue(CueName);
        }
        public AudioCategory CreateCategory(string categoryName)
        {
            return this.audioEngine.GetCategory(categoryName);
        }
        public void DoSFX(string SFXName)
        {
            // The latest cue of each name is kept, so StopSFX can stop it later.
            myCue = soundBank.GetCue(SFXName);
            myCue.Play();
            // This replaces any earlier entry, so only the newest cue for a name can be stopped;
            // an older cue with the same name keeps playing.
            playingCues[SFXName] = myCue;
        }
        public void StopSFX(string SFXName)
        {
            // Stops the cue that DoSFX last started under this name.
            if (playingCues.TryGetValue(SFXName, out myCue))
                myCue.Stop(AudioStopOptions.AsAuthored);
        }
        public void SetGlobalParameter(string name, float value)
        {
            this.audioEngine.SetGlobalVariable(name, value);
        }
        public void PlayBonusSound()
        {
            // All five colour-named sounds below play the same "Bonus 1" cue as this one.
            this.DoSFX("Bonus 1");
        }
        public void PlayBlueRynthFreeSound()
        {
            this.DoSFX("Bonus 1");
        }
        public void PlayRedRynthFreeSound()
        {
            this.DoSFX("Bonus 1");
        }
        public void PlayGreenRynthFreeSound()
        {
            this.DoSFX("Bonus 1");
        }
        public void PlayYellowRynthFreeSound()
        {
            this.DoSFX("Bonus 1");
        }
        public void PlayIndigoRynthFreeSound()
        {
            this.DoSFX("Bonus 1");
        }
        public void PlayClickMenu()
        {
            this.DoSFX("click");
        }
        public void StartMusic()
        {
            // Music starts as an ordinary cue named Music, so StopSFX("Music") stops it.
            this.DoSFX("Music");
        }
        public void PlayDeathCloud()
        {
            this.DoSFX("WandererDeath");
        }
        public void PlayDeathWanderer()
        {
            this.DoSFX("mystic4");
        }
        public void PlayDeathEye()
        {
            this.DoSFX("EyeDeath");
        }
        public void PlayShipGetHit()
        {
            this.DoSFX("Dead");
        }
        public void PlayEnnemyGetHit()
        {
            this.DoSFX("Shoot");
        }
        private const float SFX_VOLUME = 2.0f;
        private const float MUSIC_VOLUME = 1.0f;
        /// <summary>
        /// A working slot shared by DoSFX and StopSFX; it holds whichever cue either of them
        /// touched last.
        /// </summary>
        private Cue myCue;
        private Dictionary<string, Cue> playingCues = new Dictionary<string, Cue>();
        AudioEngine audioEngine;
        WaveBank waveBank;
        SoundBank soundBank;
        AudioCategory categoryDefault;
        AudioCategory categoryMusic; 
    }
}
