/*
 * Licensing contracts: an empty license marker, activation and recovery windows that share a
 * product and are shown modal or modeless, and the events that report how each one ends.
 */
using System;
using SelviTo.Product;

namespace SelviTo.Licensing
{
    /// <summary>
    /// Has no members; implementations are marked by type alone.
    /// </summary>
    public interface ILicense
    {
    }

    public interface ILicenseWindow
    {
        NorroZo Product { get; set; }
        void ShowDialog();
        void Show();
        /// <summary>
        /// Raised when activation ends; an error ends it through LicensingErrorEvent instead.
        /// </summary>
        event LicensingCompleteEventHandler LicensingCompleteEvent;
        event LicensingErrorEventHandler LicensingErrorEvent;
    }

    public interface ILicenseRecoveryWindow
    {
        NorroZo Product { get; set; }
        void ShowDialog();
        void Show();
        event LicensingRecoveryCompleteEventHandler RecoveryCompleteEvent;
        event LicensingRecoveryErrorEventHandler RecoveryErrorEvent;
    }

    public delegate void LicensingCompleteEventHandler(object sender, LicensingCompleteEventArgs e);
    public delegate void LicensingErrorEventHandler(object sender, LicensingErrorEventArgs e);
    public delegate void LicensingRecoveryCompleteEventHandler(object sender, LicensingRecoveryCompleteEventArgs e);
    public delegate void LicensingRecoveryErrorEventHandler(object sender, LicensingRecoveryErrorEventArgs e);

    /// <summary>
    /// Carries no data; the event itself is the signal.
    /// </summary>
    public class LicensingCompleteEventArgs : EventArgs
    {
    }

    public class LicensingErrorEventArgs : EventArgs
    {
        public string Error { get; }

        /// <summary>
        /// Set once here; the message cannot change afterwards.
        /// </summary>
        public LicensingErrorEventArgs(string error)
        {
            Error = error;
        }
    }

    public class LicensingRecoveryCompleteEventArgs : EventArgs
    {
        public string Message { get; }

        /// <summary>
        /// Recovery success carries a message for the user.
        /// </summary>
        public LicensingRecoveryCompleteEventArgs(string message)
        {
            Message = message;
        }
    }

    public class LicensingRecoveryErrorEventArgs : EventArgs
    {
        public string Error { get; }

        /// <summary>
        /// Set once here; the message cannot change afterwards.
        /// </summary>
        public LicensingRecoveryErrorEventArgs(string error)
        {
            Error = error;
        }
    }
}
