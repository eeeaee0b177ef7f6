namespace UnityLib
{
	public interface IInputManager
	{
		void UpdateInput();
		void RegisterInputHandler(IInputHandler inputHandler);
		/// <summary>
		/// Touches are addressed by int id here, as in ITouchDataProvider.
		/// </summary>
		void TransferTouch(int touchId, TouchableComponent touchable);
		TouchData GetTouchData(int id);
	}

	// Anything ordered by priority when input is dispatched (high first).
	public interface IPriorityHandler
	{
		float GetPriority();
	}

	// Receives the touches of an input manager; true from HandleTouchDown/Transfer consumes the touch.
	public interface IInputHandler : IPriorityHandler
	{
		bool HandleTouchDown(TouchData tData);
		void HandleTouchUp(TouchData tData);
		void HandleTouchesUpdated();
		bool HandleTouchTransfer(TouchData tData, TouchableComponent touchable);
		bool HandleMouseMove(TouchData tData);
	}

	// Gives the current data of a touch by its id.
	public interface ITouchDataProvider
	{
		TouchData GetTouchDataById(int id);
	}

	// Marks objects that can be touched.
	public interface ITouchable
	{
	}
}
