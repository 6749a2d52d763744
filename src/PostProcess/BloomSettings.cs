namespace Peldaro.PostProcess
{
    /// <summary>
    /// Bloom presets. LightScatteringComponent keeps one of them, but nothing reads its values.
    /// </summary>
    public class BloomSettings
    {
        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings(), new BloomSettings(), new BloomSettings(), new BloomSettings()
        };
    }
}
