/// <summary>
/// Recorder states numbered by declaration order: Recording is 0, Paused 1 and PreProcessing 2.
/// </summary>
public enum RecorderState
{
    Recording,
    Paused,
    PreProcessing
}
