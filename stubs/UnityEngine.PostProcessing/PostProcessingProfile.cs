// Stand-in for the post-processing stack's profile and models: plain data (an enabled flag and
// settings per effect), renders nothing.
using System;

namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// Unlike the stack's profile, which also holds fog, eye adaptation, colour grading, grain,
    /// vignette and other models, this one has only these six.
    /// </summary>
    public class PostProcessingProfile : ScriptableObject
    {
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
        public ScreenSpaceReflectionModel screenSpaceReflection = new ScreenSpaceReflectionModel();
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
        public MotionBlurModel motionBlur = new MotionBlurModel();
        public BloomModel bloom = new BloomModel();
    }

    [Serializable]
    public abstract class PostProcessingModel
    {
        [SerializeField]
        bool m_Enabled;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    [Serializable]
    public class AntialiasingModel : PostProcessingModel
    {
        public enum Method
        {
            Fxaa,
            Smaa
        }

        /// <summary>
        /// The stack's settings structs carry many more fields, such as intensity and radius; these
        /// keep only the fields listed, with the defaults set below.
        /// </summary>
        [Serializable]
        public struct Settings
        {
            public Method method;
        }

        [SerializeField]
        Settings m_Settings = new Settings { method = Method.Fxaa };

        // A struct: callers get a copy and assign it back for a change to take effect.
        public Settings settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }
    }

    [Serializable]
    public class AmbientOcclusionModel : PostProcessingModel
    {
        public enum SampleCount
        {
            Low = 6,
            Medium = 10,
            High = 16
        }

        [Serializable]
        public struct Settings
        {
            public SampleCount sampleCount;
            public bool downsampling;
        }

        [SerializeField]
        Settings m_Settings = new Settings { sampleCount = SampleCount.Medium, downsampling = true };

        public Settings settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }
    }

    [Serializable]
    public class ScreenSpaceReflectionModel : PostProcessingModel
    {
        public enum SSRResolution
        {
            High = 0,
            Low = 2
        }

        [Serializable]
        public struct ReflectionSettings
        {
            public SSRResolution reflectionQuality;
        }

        [Serializable]
        public struct Settings
        {
            public ReflectionSettings reflection;
        }

        [SerializeField]
        Settings m_Settings = new Settings { reflection = new ReflectionSettings { reflectionQuality = SSRResolution.Low } };

        public Settings settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }
    }

    [Serializable]
    public class DepthOfFieldModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            public float focusDistance;
            public float aperture;
            public float focalLength;
        }

        [SerializeField]
        Settings m_Settings = new Settings { focusDistance = 10f, aperture = 5.6f, focalLength = 50f };

        public Settings settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }
    }

    // The game only switches these two on and off.
    [Serializable]
    public class MotionBlurModel : PostProcessingModel
    {
    }

    [Serializable]
    public class BloomModel : PostProcessingModel
    {
    }
}
