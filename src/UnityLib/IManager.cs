/*
 * Contract for a manager with an Initialize call and an initialized flag.
 */
namespace UnityLib
{
	public interface IManager
	{
		bool IsInitialized { get; }

		void Initialize();
	}
}
