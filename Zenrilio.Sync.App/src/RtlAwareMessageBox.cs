namespace Zenrilio.Sync.App
{
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Globalization;

	/// <summary>
	///     Otoczka na <see cref="MessageBox" />, obsługująca okna dla wersji RTL.
	/// </summary>
	/// <remarks>
	///     W przypadku wersji RTL, do Windows API należy explicite strzelić flagę wyrównania do prawej, określającą kierunek.
	///     Inaczej dialog wyświetla się w LTR.
	/// </remarks>
	public static class RtlAwareMessageBox
	{
		public static DialogResult Show(IWin32Window owner, [Localizable(true)] string text, [Localizable(true)] string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			// Starts with no flags. RTL flags are added only when the owner control or the UI
			// culture is right-to-left.
			MessageBoxOptions options = 0;
			if (IsRightToLeft(owner))
			{
				options |= MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
			}

			// A null owner would not reach the owner overload, so the ownerless MessageBox.Show is
			// used.
			return owner == null 
				? MessageBox.Show(text, caption, buttons, icon, defaultButton, options) 
				: MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, options);
		}

		public static DialogResult Show(IWin32Window owner, [Localizable(true)] string text, [Localizable(true)] string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Same as the overload above with the last two arguments swapped. It lets callers pass the
		/// default button before the icon.
		/// </summary>
		public static DialogResult Show(IWin32Window owner, [Localizable(true)] string text, [Localizable(true)] string caption, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton, MessageBoxIcon icon)
		{
			return Show(owner, text, caption, buttons, icon, defaultButton);
		}


		/// <summary>
		///    Pokazuje okno, gdy nie ma jeszcze wyświetlonego okna-rodzica
		/// </summary>
        public static DialogResult Show([Localizable(true)] string text, [Localizable(true)] string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            MessageBoxOptions options = 0;
            // There is no owner here, so the direction comes only from CurrentUICulture.
            if (IsRightToLeft(null))
            {
                options |= MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }
            return MessageBox.Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1, options);
        }

		private static bool IsRightToLeft(IWin32Window owner)
		{
			// Only a Control carries its own RightToLeft setting. Any other window, such as a
			// handle wrapper, falls back to the UI culture.
			var control = owner as Control;
			return control != null ? control.RightToLeft == RightToLeft.Yes : CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
		}
	}
}
