/*
 * User-object view. Init takes a layout plus layout and user setting streams, and InitAdmin takes
 * only the layout stream. The view is shown under a parent form and hidden again, and its user and
 * layout settings are saved to separate streams.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ConfiguratorInterface
{
	/// <summary>
    /// Interface to UserObject form
	/// </summary>
	public interface IUserObject : IDisposable
	{
        void Init( ILayout layout, Stream layoutConfig, Stream userConfig );
        void InitAdmin( ILayout layout, Stream layoutConfig );

        #region  Form

        void ShowForm( Form parent );
        void HideForm();

        #endregion

        void SaveUserConfiguration( Stream userConfig );
        void SaveLayoutConfiguration( Stream layoutConfig );
	}
}
