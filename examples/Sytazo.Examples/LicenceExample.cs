using System;
using Sytazo.Platform;

namespace Sytazo.Examples
{
    /// <summary>
    /// The licence check (Sytazo.Platform) with the program's client: the activation state, the trial time left, and with a
    /// serial, an activation (the serial given here instead of in ActivationWindow). The licence SDK is a stand-in
    /// that refuses everything.
    /// </summary>
    internal static class LicenceExample
    {
        private class SerialClient : DefaultAuthorizationClient
        {
            public string Serial;

            protected override void OnActivating(ActivatingArgs e) => e.SerialCode = Serial;

            protected override void OnActivated(ActivatedArgs e) =>
                Console.WriteLine($"activation: {e.Result} ({e.Result.GetDescription()}) error code {e.ErrorCode}");
        }

        public static int Run(string[] args)
        {
            var client = new SerialClient { Serial = args.Length > 0 ? args[0] : null };
            AuthorizationService.CurrentClient = client;
            var state = AuthorizationService.GetActivationState();
            Console.WriteLine($"activated {state.IsActivated}, OEM {state.IsOemActivated}, permanent {state.IsPermanent}, trial {state.IsTrial}, trial time left {AuthorizationService.GetTrialTimeLeft()}");
            if (client.Serial != null)
            {
                try
                {
                    AuthorizationService.Activate(true);
                }
                catch (Exception e)
                {
                    // The last step reports the state on the WPF application's dispatcher, which a console has not.
                    Console.WriteLine("state report needs the WPF application: " + e.GetType().Name);
                }
                Console.WriteLine($"activated {AuthorizationService.State.IsActivated}");
            }
            Console.WriteLine($"feature gate (VerifyAuthorization): {AuthorizationService.VerifyAuthorization(false)}");
            return 0;
        }
    }
}
