/// <summary>
/// Base of the states StateMachine runs. A plain instance is the blank state that fills a removed
/// slot, so every callback here does nothing: it loads and unloads at once, asks for no loading
/// animation and lets the loading screen close.
/// </summary>
public class SMBaseState
{
	public SMBaseState()
	{
	}

	// Called once the state is stored under its name.
	public virtual void OnRegister()
	{
	}

	public virtual void OnEnter()
	{
	}

	public virtual void OnExit()
	{
	}

	// Called every frame while the state is running.
	public virtual void OnUpdate()
	{
	}

	public virtual void OnLoadingBegin()
	{
	}

	/// <summary>
	/// Polled every frame while loading; true means the state is still loading.
	/// </summary>
	public virtual bool OnLoadingState()
	{
		return false;
	}

	public virtual void OnLoadingEnd()
	{
	}

	public virtual void OnUnloadingBegin()
	{
	}

	/// <summary>
	/// Polled every frame while unloading; true means the state is still unloading.
	/// </summary>
	public virtual bool OnUnloadingState()
	{
		return false;
	}

	public virtual void OnUnloadingEnd()
	{
	}

	public virtual void LoadingScreenOpened()
	{
	}

	public virtual void LoadingScreenRemoved()
	{
	}

	public virtual bool CanCloseLoadingScreen()
	{
		return true;
	}

	// How the loading screen comes in when this state is left.
	public virtual StateMachine.SMLoadAnimation EnterLoadingScreenWithAnimation()
	{
		return StateMachine.SMLoadAnimation.NONE;
	}

	// How the loading screen goes out once this state has loaded.
	public virtual StateMachine.SMLoadAnimation ExitLoadingScreenWithAnimation()
	{
		return StateMachine.SMLoadAnimation.NONE;
	}
}
