/*
 * The states a window button can be in: normal, hovered or pressed.
 */
namespace Common.UIFrame.Control;

public enum DWindowButtonStatus
{
    Normal,
    Hover,
    Pressed
}
