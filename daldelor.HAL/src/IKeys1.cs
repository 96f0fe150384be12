using System;
using daldelor.Logging;

namespace daldelor.HAL
{
	/// <summary>
	/// Reads hardware keys and raises HardwareKeyPressed for them.
	/// </summary>
	public interface IKeys1 : IBaseHardwareDescription
	{
		/// <summary>
		/// Gets raised by implementations that have registered hardware keypress handlers.
		/// </summary>
		event EventHandler<KeysEventArgs> HardwareKeyPressed;

		bool Init(ILogger logger);

		void Deinit();

		/// <summary>
		/// Selects the codepage used to interpret key codes.
		/// </summary>
		string UseCodepage(string codePage);
	}

	public interface IKeys1_1 : IKeys1
	{
		bool AllowOnScreenKeyboardHotkey { set; }
	}
}
