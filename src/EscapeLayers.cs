/// <summary>
/// Back key priorities (EscapeHandler) of panels that name their layer.
/// </summary>
public static class EscapeLayers
{
    public const int MainQuest = 8;
}
