/*
 * Holds one animation step together with its playback settings: the animation data, a loop flag
 * and count, a lock flag, speed and intensity. All of these are fixed at construction and exposed
 * unchanged by the getters. The name-based constructor looks the data up in the shared
 * AnimationLibrary instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ACTool
{
    public class Block
    {
        readonly AnimationDataBase _animData;
        readonly bool _isLoop;
        readonly int _loopCounter;
        readonly bool _isLock;
        readonly float _speed;
        readonly float _intensity;
        public Block(string animDataName, bool _isLoop = false, int _loopCounter = 0, bool _isLock = false, float _speed = 1, float _intensity = 1)
        {
            this._animData = AnimationLibrary.instanceLibrary.GetAnimationData(animDataName);
            // A name that is not found only logs an error, and construction continues with null
            // animation data.
            if(this._animData == null)
                Debug.LogError("Not found animation with Name: " + animDataName);
            this._isLoop = _isLoop;
            this._loopCounter = _loopCounter;
            // Lock holds only for non-looping blocks; for example, passing isLoop true and isLock
            // true gives IsLock() false.
            this._isLock = !this._isLoop && _isLock;
            this._speed = _speed;
            this._intensity = _intensity;
        }

        /// <summary>
        /// Uses the given data as is, with no library lookup and no null check.
        /// </summary>
        public Block(AnimationDataBase animData, bool _isLoop = false, int _loopCounter = 0, bool _isLock = false, float _speed = 1, float _intensity = 1)
        {
            this._animData = animData;
            this._isLoop = _isLoop;
            this._loopCounter = _loopCounter;
            this._isLock = !this._isLoop && _isLock;
            this._speed = _speed;
            this._intensity = _intensity;
        }

        public AnimationDataBase GetAnimationData()
        {
            return _animData;
        }

        public List<AnimationAtomicData> GetAtomicAnimFromData()
        {
            return _animData.GetAtomicAnimations();
        }

        public float GetIntensity()
        {
            return _intensity;
        }

        public float GetSpeed()
        {
            return _speed;
        }

        public int GetLoopCounter()
        {
            return _loopCounter;
        }

        public bool IsLoop()
        {
            return _isLoop;
        }

        public bool IsLock()
        {
            return _isLock;
        }
    }
}
