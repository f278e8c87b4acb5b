/*
 * Lets LicensingStarting handlers choose auto-activation (off by default) and the activation
 * window (shown by default).
 */
using System;

namespace SelviTo.Checkout
{
    public class LicensingStartingEventArgs : EventArgs
    {

        public bool AutoActivate { get; set; } = false;

        public bool ShowActivationWindow { get; set; } = true;
    }
}
