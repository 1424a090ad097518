using DRAREREX.Framework.UI.Utility.Wizard;

namespace DRAREREX.Framework.UI.WinFormControls.LicenseTool
{
    /// <summary>
    /// A page of the licence and backup tools' wizards: a wizard page with a header and a description that the
    /// view shows above it (a change raises PropertyChanged).
    /// </summary>
    public class BasePage : AbstractPage
    {
        private string _header = string.Empty;
        private string _headerDescription = string.Empty;

        /// <summary>A page allows Next until it says otherwise (pages that wait for input turn it off at their start).</summary>
        public BasePage()
        {
            IsNextPageAvailable = true;
        }

        public string Header
        {
            get { return _header; }
            set { setField(ref _header, value); }
        }

        public string HeaderDescription
        {
            get { return _headerDescription; }
            set { setField(ref _headerDescription, value); }
        }

        /// <summary>Goes on to the next page, as the view's Next button does.</summary>
        protected void ToNextPage()
        {
            OnNextPageRequested();
        }
    }
}
