/*
 * Per-user settings for the SDK, built on ApplicationSettingsBase and shared through the Default
 * instance. Each property reads and writes the base indexer under its own name and casts the
 * stored object back to its type. A setting with no stored value returns the value from its
 * DefaultSettingValue attribute. Changes are kept in memory until Save is called on the settings
 * object, which writes them to the user's configuration.
 */
using System;

namespace SelviTo
{
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.7.0.0")]
internal sealed class RalvinoSettings : global::System.Configuration.ApplicationSettingsBase {
    
    /// <summary>
    /// Synchronized wraps the instance so access to its settings through Default is thread-safe;
    /// objects from the public constructor are not wrapped.
    /// </summary>
    private static RalvinoSettings defaultInstance = ((RalvinoSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new RalvinoSettings())));
    
    public RalvinoSettings() {
    }
    
    private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
    }
    
    private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
    }
    
    public static RalvinoSettings Default {
        get {
            return defaultInstance;
        }
    }
    
    /// <summary>
    /// Analytics is opted in by default until the value is changed.
    /// </summary>
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("True")]
    public bool AnalyticsOptedIn {
        get {
            // The indexer key has to match the property name, because the property name is what
            // identifies the setting; renaming one without the other breaks the lookup.
            return ((bool)(this["AnalyticsOptedIn"]));
        }
        set {
            this["AnalyticsOptedIn"] = value;
        }
    }
    
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("True")]
    public bool FirstLaunch {
        get {
            return ((bool)(this["FirstLaunch"]));
        }
        set {
            this["FirstLaunch"] = value;
        }
    }
    
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("1001-01-01")]
    public System.DateTime FirstLaunchDate {
        get {
            return ((global::System.DateTime)(this["FirstLaunchDate"]));
        }
        set {
            this["FirstLaunchDate"] = value;
        }
    }
    
    /// <summary>
    /// An unsigned 64-bit counter starting at 0, so it cannot go negative.
    /// </summary>
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("0")]
    public ulong LaunchCounter {
        get {
            return ((ulong)(this["LaunchCounter"]));
        }
        set {
            this["LaunchCounter"] = value;
        }
    }
    
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("1.0.0.0")]
    public string ApplicationVersion {
        get {
            return ((string)(this["ApplicationVersion"]));
        }
        set {
            this["ApplicationVersion"] = value;
        }
    }
    
    /// <summary>
    /// Holds a JSON object keyed by product id, which Ralvino.SetupTrackingForProduct reads. The
    /// empty default means nothing is cached, and that case skips deserialising.
    /// </summary>
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("")]
    public string AnalyticsWriteKeys {
        get {
            return ((string)(this["AnalyticsWriteKeys"]));
        }
        set {
            this["AnalyticsWriteKeys"] = value;
        }
    }
    
    /// <summary>
    /// Empty by default, in the same way as AnalyticsWriteKeys.
    /// </summary>
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("")]
    public string AnalyticsPlans {
        get {
            return ((string)(this["AnalyticsPlans"]));
        }
        set {
            this["AnalyticsPlans"] = value;
        }
    }
    
    /// <summary>
    /// Starts empty, so an identifier has to be assigned before this holds anything.
    /// </summary>
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("")]
    public string UUID {
        get {
            return ((string)(this["UUID"]));
        }
        set {
            this["UUID"] = value;
        }
    }
    
    /// <summary>
    /// False by default, which is what separates an opt-in value the user chose from the default
    /// opt-in above.
    /// </summary>
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("False")]
    public bool AnalyticsOptInSetByUser {
        get {
            return ((bool)(this["AnalyticsOptInSetByUser"]));
        }
        set {
            this["AnalyticsOptInSetByUser"] = value;
        }
    }
}
}
