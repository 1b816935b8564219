/*
 * Keeps the speech clips that TextToSpeech produces, in order, and hands them out one at a time
 * through a cursor; GuionLoader rewinds that cursor when a script ends.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Director
{
    public class AudioClipManager: MonoBehaviour
    {
        [SerializeField]
        private int _nextClip;
        public List<AudioClip> _audioClips;

        public int GetAmountClips() => _audioClips.Count;

        public void AddClip(AudioClip clip)
        {
            _audioClips.Add(clip);
        }

        public AudioClip GetNextClip()
        {
            // Returns null once the cursor is past the last clip. For example, with 2 clips the
            // third call gives null.
            if(_audioClips.Count == 0 || _audioClips.Count <= _nextClip)
            {
                return null;
            }
            var aux = _audioClips[_nextClip];
            _nextClip++;
            return aux;
        }

        public void ClearClips()
        {
            // The file list is read first, then the cursor and list are reset, and every file in
            // the speech output folder is deleted.
            string[] files = Directory.GetFiles(TextToSpeech.OutputFilePath);
            _nextClip = 0;
            _audioClips.Clear();
            foreach (string audio in files)
            {
                File.Delete(audio);
            }
        }
        public void ResetNextClip()
        {
            _nextClip = 0;
        }
        
        public void SetNextClip(int x)
        {
            // Only values from 1 to Count-1 are accepted; 0 is ignored here, and ResetNextClip
            // sets it instead.
            if(x < _audioClips.Count && 0 < x)
            {
                _nextClip = x;
            }
        }
        
        void Start()
        {
            _nextClip = 0;
            // This replaces any list set in the Inspector, so clips assigned there are dropped.
            _audioClips = new List<AudioClip>();
        }
    }
}
