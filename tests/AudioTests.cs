/*
 * Tests the audio manager's per-room music with its fades, one-shot, click and error sounds, mixer
 * volume fades and mutes, and the audio list and repository. The scene tests load the chapter with
 * the music source silenced. The Plain tests use a lone manager that holds only the shared mixer,
 * and Db reads that mixer's decibels back.
 */
using System.Linq;
using Abandoned;
using Abandoned.Audio;
using Example;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Tests
{
    public class AudioTests : SceneTest
    {
        private AudioManager _audio;
        private AudioSource _music;
        /// <summary>
        /// A single mixer per test instance, given to every manager the test makes, so Db reads
        /// what the manager wrote.
        /// </summary>
        private readonly AudioMixer _mixer = new AudioMixer();

        private ChapterScene LoadAudio()
        {
            // The clips are registered before Load, under Music/ plus the lower-case room name, so
            // the manager can find each room's track as the scene starts.
            Resources.Register("Music/hall", ChapterScene.Clip("hall"));
            Resources.Register("Music/study", ChapterScene.Clip("study"));
            return Load(s =>
            {
                _audio = s.Managers.GetComponent<AudioManager>();
                _audio.mixer = _mixer;
                _music = s.Managers.transform.Find("Music").GetComponent<AudioSource>();
                // Silenced in the setup callback, before the scene runs, so the first assertion
                // catches the fade-in partway, between 0.1 and 0.9.
                _music.volume = 0;
            });
        }

        /// <summary>
        /// A manager outside any scene, holding only the mixer, for the volume tests that need no
        /// music source.
        /// </summary>
        private void Plain() => (_audio = new GameObject("Audio").AddComponent<AudioManager>()).mixer = _mixer;

        /// <summary>
        /// Gives NaN when the mixer lacks the parameter, so an Equal against a number fails instead
        /// of reading zero.
        /// </summary>
        private float Db(string name) => _mixer.GetFloat(name, out float value) ? value : float.NaN;

        [Fact]
        public void EachRoomPlaysItsMusicFadingIn()
        {
            var scene = LoadAudio();
            Assert.Equal("hall", _music.clip.name);
            Assert.InRange(_music.volume, 0.1f, 0.9f);
            Host.Run(2f);
            Assert.Equal(1f, _music.volume);

            // 7.5 units right of the hall's centre is the way to the study; after 3 s the study
            // track has faded fully in.
            Click(scene.Rooms[0].transform.position + new Vector3(7.5f, 0));
            Host.Run(3f);
            Assert.Equal("Study", scene.Map.LocationName);
            Assert.Equal(("study", 1f), (_music.clip.name, _music.volume));
        }

        [Fact]
        public void AnotherTrackFadesTheOldOutOverASecondUnlessMusicIsMuted()
        {
            LoadAudio();
            Host.Run(2f);
            AudioManager.Music("study");
            Host.Run(0.5f);
            Assert.Equal("hall", _music.clip.name);
            // Half-way through the one-second fade-out the volume is 0.25 of full, not 0.5, so the
            // fade does not fall linearly.
            Assert.Equal(0.25f, _music.volume, 2);
            Host.Run(0.55f);
            // The clip is swapped only once the old track has faded out, by 1.05 s, and the new
            // one starts near silent.
            Assert.Equal("study", _music.clip.name);
            Assert.InRange(_music.volume, 0f, 0.2f);
            Host.Run(2f);
            Assert.Equal(1f, _music.volume);

            // MusicPrev goes back to the track before, the hall.
            AudioManager.MusicPrev();
            Host.Run(1.1f);
            Assert.Equal("hall", _music.clip.name);

            // While music is muted, a new track request leaves the clip unchanged.
            _audio.MuteMusic();
            AudioManager.Music("study");
            Host.Run(3f);
            Assert.Equal("hall", _music.clip.name);
        }

        [Fact]
        public void OneShotsClickAndErrorSoundsPlayOnTheirSources()
        {
            LoadAudio();
            _audio.clickSound = ChapterScene.Child(_audio.transform, "Click").AddComponent<AudioSource>();
            _audio.errorSound = ChapterScene.Child(_audio.transform, "Error").AddComponent<AudioSource>();
            _audio.clickSound.clip = _audio.errorSound.clip = ChapterScene.Clip("beep");
            AudioClip clip = ChapterScene.Clip("bell");
            AudioManager.Play(clip);
            Assert.True(AudioManager.IsPlaying());
            // The one-shot goes to the source on the Sounds child; IsPlaying is false again within
            // 0.55 s.
            Assert.Same(clip, _audio.transform.Find("Sounds").GetComponent<AudioSource>().PlayedOneShots.Last());
            Host.Run(0.55f);
            Assert.False(AudioManager.IsPlaying());

            _audio.ClickSound();
            _audio.ErrorSound();
            // ClickSound and ErrorSound each play their own source once.
            Assert.Equal((1, 1), (_audio.clickSound.PlayCount, _audio.errorSound.PlayCount));
        }

        [Fact]
        public void MuteAndUnmuteVolumeFadeThroughTheMixerOverASecond()
        {
            Plain();
            _audio.SetSoundVolume(0.8f);
            // Sound volume maps 0..1 linearly onto -50..0 dB, on both UIVolume and SfxVolume: 0.8
            // gives -50 + 0.8 × 50 = -10.
            Assert.Equal(-10f, Db("UIVolume"), 3);
            Assert.Equal(-10f, Db("SfxVolume"), 3);
            _audio.MuteVolume();
            Host.Run(0.5f);
            // The mute fades over a second: half-way, 0.8 has fallen to 0.4, and at the end the
            // mixer holds -50 dB.
            Assert.Equal(0.4f, _audio.GetSoundVolume(), 1);
            Host.Run(0.55f);
            Assert.Equal(-50f, Db("SfxVolume"));

            _audio.UnmuteVolume();
            Host.Run(1.05f);
            // Unmuting restores the level set before the mute, not full volume.
            Assert.Equal(0.8f, _audio.GetSoundVolume(), 3);
        }

        [Fact]
        public void AGlobalMusicMuteHoldsUntilAGlobalUnmute()
        {
            Plain();
            _audio.MuteMusic(true);
            Host.Run(1.05f);
            // A global mute (true) survives a plain UnmuteMusic, and the level stays at 0 after
            // it.
            Assert.Equal(-50f, Db("MusicVolume"));
            _audio.UnmuteMusic();
            Host.Run(1.05f);
            Assert.Equal(0f, _audio.GetMusicVolume());

            _audio.UnmuteMusic(true);
            Host.Run(0.5f);
            // Only the global unmute fades the music back up: 0.5 half-way, then 0 dB (full level)
            // after a second.
            Assert.Equal(0.5f, _audio.GetMusicVolume(), 1);
            Host.Run(0.55f);
            Assert.Equal(0f, Db("MusicVolume"));
        }

        [Theory]
        [InlineData(-60f, 0f)]
        [InlineData(-25f, 0.5f)]
        [InlineData(10f, 1f)]
        public void MixerDecibelsFromMinus50To0ReadAs0To1(float db, float level)
        {
            Plain();
            _mixer.SetFloat("UIVolume", db);
            _mixer.SetFloat("MusicVolume", db);
            // Reading clamps to the -50..0 dB range: -60 reads 0, 10 reads 1, and -25 is half-way
            // at 0.5.
            Assert.Equal((level, level), (_audio.GetSoundVolume(), _audio.GetMusicVolume()));
        }

        [Fact]
        public void AnAudioListGivesItsClipsInTurnOrAtRandom()
        {
            var list = new GameObject("List").AddComponent<AudioList>();
            AudioClip[] clips = { ChapterScene.Clip("a"), ChapterScene.Clip("b") };
            ChapterScene.Set(list, "_sounds", clips);
            // Taken in turn, the list wraps after its last clip: a, b, a.
            Assert.Equal(new[] { "a", "b", "a" }, Enumerable.Range(0, 3).Select(_ => list.Get().name));
            ChapterScene.Set(list, "_random", true);
            // With _random set, Get still returns one of the same clips.
            Assert.Contains(list.Get(), clips);
        }

        [Theory]
        [InlineData(TransitionAudio.Other, "Footsteps")]
        [InlineData(TransitionAudio.WalkIn, "WalkIn")]
        [InlineData(TransitionAudio.None, "Error")]
        public void TheRepositoryHasAClipPerTransitionAudio(TransitionAudio kind, string clip)
        {
            var repository = new GameObject("Repository").AddComponent<AudioRepository>();
            foreach (string name in new[] { "Footsteps", "WalkIn", "Error" })
            {
                ChapterScene.Set(repository, name, ChapterScene.Clip(name));
            }
            // One frame lets the new repository's start-up run before the static Get is called;
            // None maps to the Error clip.
            Host.Frame();
            Assert.Equal(clip, AudioRepository.Get(kind).name);
        }
    }
}
