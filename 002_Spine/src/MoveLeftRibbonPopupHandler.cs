/// <summary>
/// The last-moves cue, shown over play when five moves are left; it closes as the clear ribbon
/// does.
/// </summary>
public class MoveLeftRibbonPopupHandler : ClearRibbonPopupHandler
{
	public override void OnEnterPopup(object param)
	{
		popupName = "MoveLeftRibbonPopup";
		Show("5 Moves Left!");
	}
}
