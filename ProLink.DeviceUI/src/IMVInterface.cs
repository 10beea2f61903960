/*
 * Contract for a wizard page that exposes four navigation buttons, a title, and a
 * MeterVerificationContext, with hooks for when the page appears and disappears.
 */
using ProLink.Controls;
using ProLink.DataEntityLibrary;

namespace ProLink.DeviceUI
{
    public interface IMVInterface
    {
		ProLinkButton BtnNext
		{
			get; set;
		}

		ProLinkButton BtnBack
		{
			get; set;
		}

		ProLinkButton BtnCancel
		{
			get; set;
		}

		ProLinkButton BtnFinish
		{
			get; set;
		}
		string TitleLbl
		{
			get; set;
		}
		void OnAppearing();
		void OnDisappearing();

		MeterVerificationContext DbContext
		{
			get; set;
		}

	}
	
}
