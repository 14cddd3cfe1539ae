/*
 * Plays background music through MediaPlayer and short effects through SoundEffect, gated by a
 * master switch plus separate music and sound switches. setContentDirectory loads the three
 * switches from JaltaBexGameData, and each setter writes its switch back there as 1 or 0 so they
 * persist. Songs and effects are looked up by name through JaltaBexGame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Android.Content.Res;
using Android.OS;
using Android.App;

namespace JaltaBex
{
	public struct JaltaBexAudioType{
		public static string MP3 = "mp3";
		public static string WAV = "wav";
	}

	public class JaltaBexAudioManager
	{
		float volume = 1.0f;
		bool _isEnabled = true;
		bool bMusicEnabled = true;
		bool bSoundEnabled = true;

		/// <summary>
		/// Storage keys in JaltaBexGameData; values are ints, where 1 means on and anything else
		/// means off.
		/// </summary>
		string keyMusicEnabled = "key_music_enabled";
		string keySoundEnabled = "key_sound_enabled";
		string keyAudioEnabled = "key_audio_enabled";

		string touchSoundName = "ButtonClick";
		string touchSoundType = JaltaBexAudioType.WAV;

		public static JaltaBexAudioManager instance = null;
		public JaltaBexAudioManager ()
		{

		}

		public static JaltaBexAudioManager getInstance(){
			if (instance == null) {
				instance = new JaltaBexAudioManager ();
			}
			return instance;
		}

		/// <summary>
		/// The path argument is not used. A missing key keeps the default of true; a stored value
		/// must be a boxed int, or the cast throws.
		/// </summary>
		public void setContentDirectory(string path){
			JaltaBexGameData gData = JaltaBexGameData.current;
			object musicValue = gData.getGameData (keyMusicEnabled);
			object soundValue = gData.getGameData (keySoundEnabled);
			object audioValue = gData.getGameData (keyAudioEnabled);
			if (musicValue != null) {
				int musicEnabled = (int)musicValue;
				if (musicEnabled == 1) {
					bMusicEnabled = true;
				} else {
					bMusicEnabled = false;
				}
			}
			if (soundValue != null) {
				int soundEnabled = (int)soundValue;
				if (soundEnabled == 1) {
					bSoundEnabled = true;
				} else {
					bSoundEnabled = false;
				}
			}
			if (audioValue != null) {
				int _audioEnabled = (int)audioValue;
				if (_audioEnabled == 1) {
					_isEnabled = true;
				} else {
					_isEnabled = false;
				}
			}

		}

		public bool isMusicEnabled{
			get{ 
				return bMusicEnabled;
			}
		}

		public bool isSoundEnabled{
			get {
				return bSoundEnabled;
			}
		}

		public bool isEnabled{
			get {
				return _isEnabled;
			}
			set {
				setEnabled (value);
			}
		}

		/// <summary>
		/// Turning the master switch on or off also forces music and sound to the same value.
		/// _isEnabled is set first so that setMusicEnabled resumes music when enabling.
		/// </summary>
		public void setEnabled(bool enabled){
			_isEnabled = enabled;
			setMusicEnabled (enabled);
			setSoundEnabled (enabled);
			JaltaBexGameData gData = JaltaBexGameData.current;
			if (enabled) {
				gData.setGameData(keyAudioEnabled, 1);
			} else {
				gData.setGameData(keyAudioEnabled, 0);
			}
		}

		public void setMusicEnabled(bool b){
			bMusicEnabled = b;
			if (b && _isEnabled) {
				// Resume and Pause only affect the current song. Turning music back on does not
				// start a new one, nor resume it while the overall switch is off.
				MediaPlayer.Resume ();
			} else {
				MediaPlayer.Pause ();
			}
			JaltaBexGameData gData = JaltaBexGameData.current;
			if (b) {
				gData.setGameData(keyMusicEnabled, 1);
			} else {
				gData.setGameData(keyMusicEnabled, 0);
			}
		}

		public void setSoundEnabled(bool b){
			bSoundEnabled = b;
			JaltaBexGameData gData = JaltaBexGameData.current;
			if (b) {
				gData.setGameData(keySoundEnabled, 1);
			} else {
				gData.setGameData(keySoundEnabled, 0);
			}
		}


		/// <summary>
		/// The stored value is also passed to every sound effect played afterwards.
		/// </summary>
		public void setVolume(float volume){
			this.volume = volume;
			MediaPlayer.Volume = this.volume;
		}

		public void playMusic(string name,bool isLoop=true){
			if (!isEnabled || !bMusicEnabled) {
				return;
			}
			Song song = JaltaBexGame.getSong (name);
			if (song != null) {
				MediaPlayer.IsRepeating = isLoop;
				MediaPlayer.Play (song);
			}
		}


		public void setTouchSound(string name){
			// Splits on '.', so "Click.wav" gives name Click and type wav, and "a.b.c" keeps only
			// a and b. A name without a dot keeps the previous type.
			string[] _arr = name.Split ('.');
			if (_arr.Length > 1) {
				touchSoundName = _arr [0];
				touchSoundType = _arr [1];
			} else {
				touchSoundName = name;
			}
		}

		public void playTouchSound(){
			if (touchSoundName != null) {
				playSound (touchSoundName, touchSoundType);
			}
		}

		public void playSound(string name,string type="wav"){
			if (!isEnabled || !bSoundEnabled) {
				return;
			}
			// mp3 sounds go through playMusic, so they loop and replace the current song, and they
			// need the music switch as well as the sound switch.
			if (type == JaltaBexAudioType.MP3) {
				playMusic (name);
				return;
			}
			SoundEffect se = JaltaBexGame.getSoundEffect (name);
			if (se != null) {
				// Each call plays a pooled instance that is freed when it ends, so the same effect can
				// overlap with itself.
				se.Play (volume, 0f, 0f);
			}
		}

	}
}
