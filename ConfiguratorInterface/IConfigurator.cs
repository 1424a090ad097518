/*
 * Contract for a service configuration plug-in. It supplies a control or tab pages for editing,
 * reports validity, resets, loads and saves its settings as a stream, and raises ConfigChanged on
 * edits. Saving also returns the service's dependencies, the offers it publishes and its licensed
 * feature counts.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;


using omg.org.CosTrading;
using garvito.ngp.Common;
using garvito.ngp.Common.Graph;
using garvito.ngp.Common.Logging;

namespace ConfiguratorInterface
{
    public interface IConfigurator : IDisposable
    {
        Control Control { get; }
        TabControl.TabPageCollection TabPages { get; }

    	bool IsValid { get; }

		/// <summary>
		/// Сбрасывает все данные по настройкам конфигуратора 
		/// до состояния по умолчанию - если настройки есть; до состояния чистого конфигуратора.
		/// </summary>
		void ResetConfiguration();

		void LoadConfiguration( Stream stream );
		/// <summary>
		/// The out arrays and dictionary are produced alongside the serialized settings.
		/// </summary>
		void SaveConfiguration(Stream stream, out string[] dependencies, out ServiceOffer[] offers, out Dictionary<string, int> licensedFeatures);
        event ConfigChangedEventHandler ConfigChanged;

        // Called when host process will be start
        void OnStart();
        // Called when host process will be stop
        void OnStop();
    }

    /// <summary>
    /// SerialPortConfigurator raises this with ConfigChangedEventArgs(true) after each edit.
    /// </summary>
    public delegate void ConfigChangedEventHandler( object sender, ConfigChangedEventArgs args );
}
