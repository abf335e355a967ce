/*
 * Adds a public constructor and two empty handlers to the settings class; neither part of the
 * class attaches either handler to an event.
 */
namespace CYVENIA.Meteo.DAC01.Properties {
    
    internal sealed partial class Settings {
        
        public Settings() {
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}
