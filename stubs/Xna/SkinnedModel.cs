// Stand-in for the skinned-model sample library that AnimatedModel uses (SkinnedModel namespace):
// the members AnimatedModel calls, written from its calls. A clip is a list of keyframes; the
// player poses each bone from its latest keyframe and turns the pose into skin transforms.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    public class Keyframe
    {
        public int Bone;
        public TimeSpan Time;
        public Matrix Transform;
    }

    public class AnimationClip
    {
        public TimeSpan Duration;
        /// <summary>Sorted by time.</summary>
        public List<Keyframe> Keyframes = new List<Keyframe>();
    }

    /// <summary>
    /// Bone i's parent is SkeletonHierarchy[i] (-1 for the root, which comes first).
    /// </summary>
    public class SkinningData
    {
        public Dictionary<string, AnimationClip> AnimationClips = new Dictionary<string, AnimationClip>();
        public List<Matrix> BindPose = new List<Matrix>();
        public List<Matrix> InverseBindPose = new List<Matrix>();
        public List<int> SkeletonHierarchy = new List<int>();
    }

    public class AnimationPlayer
    {
        private readonly SkinningData _skinningData;
        private readonly Matrix[] _boneTransforms;
        private readonly Matrix[] _worldTransforms;
        private readonly Matrix[] _skinTransforms;
        private AnimationClip _clip;
        private TimeSpan _time;
        private int _loopsDone;

        public AnimationPlayer(SkinningData skinningData)
        {
            _skinningData = skinningData;
            int bones = skinningData.BindPose.Count;
            _boneTransforms = new Matrix[bones];
            _worldTransforms = new Matrix[bones];
            _skinTransforms = new Matrix[bones];
            skinningData.BindPose.CopyTo(_boneTransforms);
        }

        public SkinningData SkinningData
        {
            get { return _skinningData; }
        }

        /// <summary>
        /// How many times the clip runs; 0 or less repeats it for ever.
        /// </summary>
        public int LoopCount { get; set; }

        /// <summary>
        /// A null clip holds the bind pose.
        /// </summary>
        public void StartClip(AnimationClip clip)
        {
            _clip = clip;
            _time = TimeSpan.Zero;
            _loopsDone = 0;
            _skinningData.BindPose.CopyTo(_boneTransforms);
        }

        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform)
        {
            if (_clip != null && _clip.Duration > TimeSpan.Zero)
            {
                TimeSpan next = relativeToCurrentTime ? _time + time : time;
                while (next >= _clip.Duration && (LoopCount <= 0 || _loopsDone + 1 < LoopCount))
                {
                    next -= _clip.Duration;
                    _loopsDone++;
                }
                if (next > _clip.Duration)
                    next = _clip.Duration;
                if (next < _time)
                    _skinningData.BindPose.CopyTo(_boneTransforms);
                _time = next;
                foreach (Keyframe keyframe in _clip.Keyframes)
                {
                    if (keyframe.Time > _time)
                        break;
                    _boneTransforms[keyframe.Bone] = keyframe.Transform;
                }
            }
            for (int bone = 0; bone < _boneTransforms.Length; bone++)
            {
                int parent = _skinningData.SkeletonHierarchy[bone];
                _worldTransforms[bone] = _boneTransforms[bone] * (parent < 0 ? rootTransform : _worldTransforms[parent]);
                _skinTransforms[bone] = _skinningData.InverseBindPose[bone] * _worldTransforms[bone];
            }
        }

        public Matrix[] GetSkinTransforms()
        {
            return _skinTransforms;
        }
    }
}
