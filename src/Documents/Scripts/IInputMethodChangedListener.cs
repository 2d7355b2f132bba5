/// <summary>
/// Callback for objects that are told when the player's input type changes.
/// </summary>
public interface IInputMethodChangedListener
{
	void OnInputMethodChanged( PlayerInputType _newType );
}
