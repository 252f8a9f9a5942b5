/*
 * State that, on entering, hides its screen if one is set; SetScreen can point it at another
 * screen later.
 */
using WelbeVel.InfoScreens.Api;
using WelbeVel.States.Impl;

public class HideState : StateBase
{
	private IScreen _screen;

	public HideState(IScreen screen)
	{
		SetScreen(screen);
	}
	
	public void SetScreen(IScreen screen)
	{
		_screen = screen;
	}

	public override void Enter()
	{
		if (_screen != null)
		{
			_screen.Hide();
		}
	}
}
