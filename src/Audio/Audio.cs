/*
 * Static wrapper around the XACT audio engine. LoadContent builds the engine, one wave bank, a
 * sound bank for effects and another for music, looks up the Default and Music categories and
 * fetches a cue for each music track. Every member except Update then relies on those static
 * fields, so LoadContent must run first. Effects are fired by cue name through Play and its
 * per-event wrappers, while each music track keeps its own Cue so it can be checked, started once
 * and stopped. Volumes are set per category and mirrored in public fields.
 */
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace Run.Audio
{
    public static class Audio
    {
        /// <summary>
        /// Needs pumping through Update each frame; the banks and categories below are all created
        /// from it.
        /// </summary>
        static AudioEngine audioEngine;
        public static SoundBank EffectsSoundBank;
        public static WaveBank WaveBank;
        static SoundBank MusicSoundBank;

        /// <summary>
        /// Effect volume goes through the Default category, music volume through the Music
        /// category.
        /// </summary>
        static AudioCategory catSFX;
        static AudioCategory catMusic;

        /// <summary>
        /// One cue per music track, replaced with a fresh cue from MusicSoundBank whenever the held
        /// one can no longer be played.
        /// </summary>
        static Cue cueMusicTitle;
        static Cue cueMusicGrass;
        static Cue cueMusicDesert;
        static Cue cueMusicSnow;
        static Cue cueMusicLava;
        static Cue cueMusicSpace;
        static Cue cueMusicFinish;

        /// <summary>
        /// Last values passed to the setters; LoadContent overwrites these defaults with 1.0 and
        /// 0.8.
        /// </summary>
        public static float soundVolume = 1.0f;
        public static float musicVolume = 0.5f;

        public static void LoadContent(ContentManager content)
        {
            audioEngine = new AudioEngine(@"content\sound.xgs");
            WaveBank = new WaveBank(audioEngine, @"content\All.xwb"); //create the wavebank using the instance of the wb created from the build (from the audio folder from the game files)
            EffectsSoundBank = new SoundBank(audioEngine, @"content\Sounds.xsb"); //create the soundbank using the instance of the soundbank created from the build (from the audio folder from the game files)
            MusicSoundBank = new SoundBank(audioEngine, @"content\Music.xsb");

            catSFX = audioEngine.GetCategory("Default");
            catMusic = audioEngine.GetCategory("Music");

            // The category volumes are set here, and the stored fields match them.
            Audio.SetSoundVolume(1.0f);
            Audio.SetMusicVolume(0.8f);

            soundVolume = 1.0f;
            musicVolume = 0.8f;

            // The cues fetched here are started by the Play methods on their first use.
            cueMusicTitle = MusicSoundBank.GetCue("music-title");
            cueMusicGrass = MusicSoundBank.GetCue("music-grass");
            cueMusicDesert = MusicSoundBank.GetCue("music-desert");
            cueMusicSnow = MusicSoundBank.GetCue("music-snow");
            cueMusicLava = MusicSoundBank.GetCue("music-lava");
            cueMusicSpace = MusicSoundBank.GetCue("music-space");
            cueMusicFinish = MusicSoundBank.GetCue("music-finish");
        }

        /// <summary>
        /// Can be called before LoadContent, since it does nothing until the engine exists; calling
        /// it each frame lets XACT advance cue playback.
        /// </summary>
        public static void Update()
        {
            if (audioEngine != null) { audioEngine.Update(); }
        }

        
       /// <summary>
       /// PlayCue starts a new instance on each call, so repeated calls overlap; EffectName must
       /// name a cue in Sounds.xsb.
       /// </summary>
       public static void Play(string EffectName) // Used to play any sounds
        {
            EffectsSoundBank.PlayCue(EffectName);
        }
       /// <summary>
       /// The category gets the argument clamped to 0..1, but soundVolume keeps the raw value:
       /// SetSoundVolume(1.5f) plays at 1.0 while soundVolume reads 1.5.
       /// </summary>
       public static void SetSoundVolume(float amount)
       {
           catSFX.SetVolume(MathHelper.Clamp(amount, 0f, 1f));
           soundVolume = amount;
       }

       /// <summary>
       /// Same clamping as SetSoundVolume, applied to the Music category; musicVolume keeps the
       /// unclamped argument.
       /// </summary>
       public static void SetMusicVolume(float amount)
       {
           catMusic.SetVolume(MathHelper.Clamp(amount, 0f, 1f));
           musicVolume = amount;
       }

       /// <summary>
       /// Does nothing if the track is already playing, so callers may call it each time a screen
       /// loads. An XACT cue plays only once, so a cue that is no longer prepared, having been
       /// played and stopped, is swapped for a new one from MusicSoundBank before playing.
       /// </summary>
       public static void PlayTitleMusic()
       {
           if (!cueMusicTitle.IsPlaying)
           {
               if (cueMusicTitle.IsPrepared) { cueMusicTitle.Play(); }
               else
               {
                   cueMusicTitle = MusicSoundBank.GetCue("music-title");
                   cueMusicTitle.Play();
               }
           }
       }
       /// <summary>
       /// AsAuthored lets the cue end as designed in the XACT project instead of cutting off at
       /// once.
       /// </summary>
       public static void StopTitleMusic()
       {
           if (cueMusicTitle.IsPlaying) { cueMusicTitle.Stop(AudioStopOptions.AsAuthored); }
       }

       /// <summary>
       /// Same play-once handling as PlayTitleMusic, for the finish track.
       /// </summary>
       public static void PlayFinishMusic()
       {
           if (!cueMusicFinish.IsPlaying)
           {
               if (cueMusicFinish.IsPrepared) { cueMusicFinish.Play(); }
               else
               {
                   cueMusicFinish = MusicSoundBank.GetCue("music-finish");
                   cueMusicFinish.Play();
               }
           }
       }
       public static void StopFinishMusic()
       {
           if (cueMusicFinish.IsPlaying) { cueMusicFinish.Stop(AudioStopOptions.AsAuthored); }
       }

       /// <summary>
       /// The theme index picks the track: 0 grass, 1 desert, 2 snow, 3 lava, 4 space; any other
       /// value does nothing. Starting one theme leaves any other playing cue untouched.
       /// </summary>
       public static void PlayThemeMusic(int theme)
       {
           switch (theme)
           {
               case 0:
                   if (!cueMusicGrass.IsPlaying)
                   {
                       if (cueMusicGrass.IsPrepared) { cueMusicGrass.Play(); }
                       else
                       {
                           cueMusicGrass = MusicSoundBank.GetCue("music-grass");
                           cueMusicGrass.Play();
                       }
                   }
                   break;
               case 1:
                   if (!cueMusicDesert.IsPlaying)
                   {
                       if (cueMusicDesert.IsPrepared) { cueMusicDesert.Play(); }
                       else
                       {
                           cueMusicDesert = MusicSoundBank.GetCue("music-desert");
                           cueMusicDesert.Play();
                       }
                   }
                   break;
               case 2:
                   if (!cueMusicSnow.IsPlaying)
                   {
                       if (cueMusicSnow.IsPrepared) { cueMusicSnow.Play(); }
                       else
                       {
                           cueMusicSnow = MusicSoundBank.GetCue("music-snow");
                           cueMusicSnow.Play();
                       }
                   }
                   break;
               case 3:
                   if (!cueMusicLava.IsPlaying)
                   {
                       if (cueMusicLava.IsPrepared) { cueMusicLava.Play(); }
                       else
                       {
                           cueMusicLava = MusicSoundBank.GetCue("music-lava");
                           cueMusicLava.Play();
                       }
                   }
                   break;
               case 4:
                   if (!cueMusicSpace.IsPlaying)
                   {
                       if (cueMusicSpace.IsPrepared) { cueMusicSpace.Play(); }
                       else
                       {
                           cueMusicSpace = MusicSoundBank.GetCue("music-space");
                           cueMusicSpace.Play();
                       }
                   }
                   break;              
           }
       }

       /// <summary>
       /// Stops only the cue for the given theme, with the caller choosing how it ends; an index
       /// outside 0..4 or a track that is not playing is ignored.
       /// </summary>
       public static void StopThemeMusic(int theme, AudioStopOptions stop)
       {
           switch (theme)
           {
               case 0:
                   if (cueMusicGrass.IsPlaying) { cueMusicGrass.Stop(stop); }
                   break;
               case 1:
                   if (cueMusicDesert.IsPlaying) { cueMusicDesert.Stop(stop); }
                   break;
               case 2:
                   if (cueMusicSnow.IsPlaying) { cueMusicSnow.Stop(stop); }
                   break;
               case 3:
                   if (cueMusicLava.IsPlaying) { cueMusicLava.Stop(stop); }
                   break;
               case 4:
                   if (cueMusicSpace.IsPlaying) { cueMusicSpace.Stop(stop); }
                   break;
           }
       }



       /// <summary>
       /// Named wrappers that map menu and player events to effect cue names in Sounds.xsb.
       /// </summary>
       public static void MenuHover()
       {
           Audio.Play("menu");
       }

       public static void MenuSelect()
       {
           Audio.Play("menu_select");
       }

       public static void PlayerJoin()
       {
           Audio.Play("player_join");
       }

       public static void PlayerLeave()
       {
           Audio.Play("player_leave");
       }

      public static void PlayerJump()
      {
          Audio.Play("jump");
      } 

      public static void PlayerRamp()
      {
          Audio.Play("ramp");
      }

      public static void PlayerReverse()
      {
          Audio.Play("reverse");
      }

      public static void PlayerFall()
      {
          Audio.Play("fall");
      }

      public static void Applause()
      {
          Audio.Play("clap");
      }

      public static void StartLow()
      {
          Audio.Play("start_low");
      }

      public static void StartHigh()
      {
          Audio.Play("start_high");
      }
       

    }
}
