public enum RenderQueueModifierID
{
    BACK,
    FRONT,
}
