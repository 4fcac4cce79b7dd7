public enum FacingDirectionID
{
    Left,
    Right,
    FlippingLeft,
    FlippingRight,
}
