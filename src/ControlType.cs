/*
 * Lists the two input schemes: Keyboard or Gamepad.
 */
namespace PoniesVsDragons
{
    public enum ControlType
    {
        Keyboard,
        Gamepad
    }
}
