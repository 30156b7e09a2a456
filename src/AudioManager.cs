/*
 * Plays the game's sounds through the XNA audio engine, using one shared instance built by a
 * static field initializer. Callers name sounds by game-event keys, which a dictionary maps to cue
 * names in the sound bank. Cues started in controlled mode are kept in a queue so they can be
 * paused and resumed together and disposed once finished. One background music cue is tracked on
 * its own, with a flag saying whether it holds a live cue. Update must run every frame to advance
 * the engine and clear out finished cues.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace PoniesVsDragons
{
    class AudioManager
    {
        /// <summary>
        /// The only instance; the constructor is private, so GetInstance is the way to reach it,
        /// and the audio files are loaded when this initializer runs.
        /// </summary>
        private static AudioManager selfInstance = new AudioManager();

        AudioEngine audioEngine;
        WaveBank waveBank;
        SoundBank soundBank;

        /// <summary>
        /// Controlled cues still in use; Update re-checks each one and disposes those that are no
        /// longer playing.
        /// </summary>
        Queue<Cue> cues;

        /// <summary>
        /// True only while bgm holds a cue that has not been disposed; the music methods check it
        /// first so they never touch bgm before PlayBGM has run or after StopBGM.
        /// </summary>
        bool initializedBGM;
        Cue bgm;

        private AudioListener listener = new AudioListener();
        /// <summary>
        /// Flips the X axis of every position handed to the 3D audio code, for both emitters and
        /// the listener, so the two stay in the same space; for example (10, 0, 5) becomes (-10, 0,
        /// 5).
        /// </summary>
        private Vector3 positionScale = new Vector3(-1.0f, 1.0f, 1.0f);

        /// <summary>
        /// Maps game-event keys to sound bank cue names; several keys share one cue, and a key that
        /// is not listed makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        Dictionary<string, string> soundDictionary;

        private AudioManager()
        {
            LoadContent();
            cues = new Queue<Cue>();
            InitializeDictionary();
        }

        public static AudioManager GetInstance()
        {
            return selfInstance;
        }

        protected void LoadContent()
        {
            audioEngine = new AudioEngine(@"Content\Audio\PongAudio.xgs");
            waveBank = new WaveBank(audioEngine, @"Content\Audio\WaveBank.xwb");
            soundBank = new SoundBank(audioEngine, @"Content\Audio\SoundBank.xsb");
        }

        /// <summary>
        /// Fire-and-forget: the sound bank plays the cue without handing it back, so it is not
        /// queued and PauseAllSound and ResumeAllSound do not reach it.
        /// </summary>
        public void PlaySoundFull(String audioName)
        {
            soundBank.PlayCue(soundDictionary[audioName]);
        }

        /// <summary>
        /// Gets its own cue instance and queues it, so the global pause and resume can act on it
        /// and Update can dispose it after it ends.
        /// </summary>
        public void PlaySoundControlled(String audioName)
        {
            Cue cueInstance = soundBank.GetCue(soundDictionary[audioName]);
            cueInstance.Play();
            cues.Enqueue(cueInstance);
        }

        public void PlaySoundControlled(String audioName, Vector3 emitterPos)
        {
            Cue cueInstance = soundBank.GetCue(soundDictionary[audioName]);
            // 3D settings are applied once, before playback, using the listener's position at this
            // moment and the emitter position scaled the same way as the listener.
            cueInstance.Apply3D(listener, new AudioEmitter { Position = emitterPos * positionScale });
            cueInstance.Play();
            cues.Enqueue(cueInstance);
        }

        /// <summary>
        /// Only stores the new position; cues already playing keep the 3D settings they were given
        /// when started.
        /// </summary>
        public void SetListenerLocation(Vector3 listenerPos)
        {
           listener.Position = listenerPos * positionScale;
        }


        /// <summary>
        /// The name goes to the sound bank as is, without the dictionary lookup used for effects.
        /// Any earlier music cue is stopped at once and disposed before the new one starts, so only
        /// one music cue exists at a time.
        /// </summary>
        public void PlayBGM(String audioName)
        {
            if (initializedBGM)
            {
                if (bgm.IsPlaying)
                {
                    bgm.Stop(AudioStopOptions.Immediate);
                }
                bgm.Dispose();
            }
            bgm = soundBank.GetCue(audioName);
            bgm.Play();
            initializedBGM = true;
        }

        public void PauseBGM()
        {
            if (initializedBGM && bgm.IsPlaying)
            {
                bgm.Pause();
            }
        }

        public void ResumeBGM()
        {
            if (initializedBGM && bgm.IsPaused)
            {
                bgm.Resume();
            }
        }

        public void StopBGM()
        {
            // If the cue has already ended by itself, nothing is done and the flag stays set, so
            // the next PlayBGM still disposes that cue.
            if (initializedBGM && !bgm.IsStopped)
            {
                bgm.Stop(AudioStopOptions.Immediate);
                bgm.Dispose();
                initializedBGM = false;
            }
        }

        public bool PausedBGM()
        {
            return initializedBGM && bgm.IsPaused;
        }

        public bool PlayingBGM()
        {
            return initializedBGM && bgm.IsPlaying;
        }

        /// <summary>
        /// Touches only queued cues; music and sounds started through PlaySoundFull are left alone.
        /// </summary>
        public void PauseAllSound()
        {
            foreach (Cue cue in cues)
            {
                if (cue.IsPlaying)
                {
                    cue.Pause();
                }
            }
        }

        public void ResumeAllSound()
        {
            foreach (Cue cue in cues)
            {
                if (cue.IsPaused)
                {
                    cue.Resume();
                }
            }
        }

        /// <summary>
        /// Runs the engine update first, then checks every queued cue once.
        /// </summary>
        public void Update()
        {
            audioEngine.Update();
            // The count is taken before the loop, so each cue is dequeued exactly once even though
            // live ones are enqueued again; with 4 cues of which 1 has finished, the loop runs 4
            // times and leaves 3 in the queue.
            int cuesLeft = cues.Count;
            for (int i = 0; i < cuesLeft; i++)
            {
                Cue cueInstance = cues.Dequeue();
                if (cueInstance.IsPlaying)
                {
                    cues.Enqueue(cueInstance);
                }
                else
                {
                    cueInstance.Dispose();
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each event key can appear here only once.
        /// </summary>
        private void InitializeDictionary()
        {
            soundDictionary = new Dictionary<String, String>();
            soundDictionary.Add("menu_hilight", "collision_ping");
            soundDictionary.Add("menu_select", "collision_reverb");
            soundDictionary.Add("menu_pony", "igs_ponydeath2");
            soundDictionary.Add("menu_dragon", "igs_dragonroar2");
            soundDictionary.Add("dragon_creep_death", "igs_dragondeath2");
            soundDictionary.Add("dragon_creep_attack", "igs_fireball");
            soundDictionary.Add("dragon_tower_death", "igs_rocks1");
            soundDictionary.Add("dragon_tower_attack", "igs_fireball");
            soundDictionary.Add("dragon_city_death", "igs_rocks1");
            soundDictionary.Add("dragon_city_spawn", "collision_reverb");
            soundDictionary.Add("dragon_hero_death", "igs_dragondeath1");
            soundDictionary.Add("dragon_hero_attack", "igs_fireball");
            soundDictionary.Add("dragon_hero_spawn", "igs_dragonroar2");
            soundDictionary.Add("dragon_hero_build", "igs_hammering1");
            soundDictionary.Add("dragon_hero_firebreath", "igs_fireball");
            soundDictionary.Add("dragon_hero_roar", "igs_dragonroar1");
            soundDictionary.Add("dragon_hero_dash", "iga_dash");
            soundDictionary.Add("pony_creep_death", "igs_ponydeath1");
            soundDictionary.Add("pony_creep_attack", "iga_laser1");
            soundDictionary.Add("pony_tower_death", "igs_rocks1");
            soundDictionary.Add("pony_tower_attack", "iga_laser1");
            soundDictionary.Add("pony_city_death", "igs_rocks1");
            soundDictionary.Add("pony_city_spawn", "collision_reverb");
            soundDictionary.Add("pony_hero_death", "igs_ponydeath2");
            soundDictionary.Add("pony_hero_attack", "iga_laser1");
            soundDictionary.Add("pony_hero_spawn", "iga_ponymagic1");
            soundDictionary.Add("pony_hero_build", "igs_hammering1");
            soundDictionary.Add("pony_hero_laser", "iga_heavylaser");
            soundDictionary.Add("pony_hero_heal", "iga_ponymagic2");
            soundDictionary.Add("pony_hero_dash", "iga_dash");
            soundDictionary.Add("pony_hero_laser_taunt", "ius_tastetherainbow");
            soundDictionary.Add("pony_hero_dash_taunt", "ius_neener");
            soundDictionary.Add("pony_hero_heal_taunt", "ius_bff");
            soundDictionary.Add("pony_hero_death_taunt", "ius_thoughtfriends");
            soundDictionary.Add("dragon_hero_firebreath_taunt", "ius_burnbabyburn");
            soundDictionary.Add("dragon_hero_dash_taunt", "ius_canttouch");
            soundDictionary.Add("dragon_hero_roar_taunt", "ius_beatit");
            soundDictionary.Add("dragon_hero_death_taunt", "ius_illbeback");

            soundDictionary.Add("cupcake", "ias_cupcake");
            soundDictionary.Add("volcano", "ias_volcano");
            soundDictionary.Add("all_creep_explode", "igs_fleshblast1");
            soundDictionary.Add("rocket_launch", "igs_launch");
        }
    }
}
