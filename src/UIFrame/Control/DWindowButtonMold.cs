namespace Common.UIFrame.Control;

/// <summary>
/// Which geometry DWindowButton draws: Max uses Icon.Zoom, Zoom (window maximised) uses
/// Icon.Restore, the others the resource of their own name.
/// </summary>
public enum DWindowButtonMold
{
    Max,
    Zoom,
    Drop,
    Open,
    Setting,
    Close
}
