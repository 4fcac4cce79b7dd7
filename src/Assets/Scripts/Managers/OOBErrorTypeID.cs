public enum OOBErrorTypeID
{
    SuppressErrors,
    ShowIfAnyOOB,
    ShowIfLowerLeftAnchorIsOOB,
    ShowIfOverNullCell,
}
