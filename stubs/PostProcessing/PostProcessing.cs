// Stand-in for Unity's post-processing stack v2: profiles hold effect settings whose parameters keep their values; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }

    public class PostProcessProfile : ScriptableObject
    {
        internal List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings s in settings)
            {
                if (s is T)
                {
                    outSetting = (T)s;
                    return true;
                }
            }
            outSetting = null;
            return false;
        }

        public T AddSettings<T>() where T : PostProcessEffectSettings
        {
            T s = ScriptableObject.CreateInstance<T>();
            // A type already on the profile is added a second time in this stub, where
            // post-processing v2 throws InvalidOperationException. TryGetSettings then returns the
            // first copy.
            settings.Add(s);
            return s;
        }
    }

    public class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter { value = true };
    }

    public sealed class AutoExposure : PostProcessEffectSettings
    {
        public FloatParameter keyValue = new FloatParameter { value = 1f };
    }

    public sealed class ScreenSpaceReflections : PostProcessEffectSettings { }

    [Serializable]
    public class ParameterOverride<T>
    {
        public bool overrideState;
        public T value;

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }
    }

    [Serializable] public sealed class BoolParameter : ParameterOverride<bool> { }
    [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }
}
