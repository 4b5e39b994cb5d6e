using System;
using System.Collections.Generic;
using Sytazo.Platform;
using Xunit;

namespace Sytazo.Platform.Tests
{
    /// <summary>
    /// The licence check with the licence SDK stand-in, which refuses everything. AuthorizationService is static,
    /// so these tests share one class and run one after another.
    /// </summary>
    public class AuthorizationServiceTests
    {
        /// <summary>
        /// The program's client, with the serial typed in ActivationWindow given instead of the window (no WPF
        /// window here), and the results it is called back with kept.
        /// </summary>
        private class SerialClient : DefaultAuthorizationClient
        {
            public string Serial;
            public readonly List<ActivatedArgs> Activated = new List<ActivatedArgs>();
            public readonly List<DeactivatedArgs> Deactivated = new List<DeactivatedArgs>();

            protected override void OnActivating(ActivatingArgs e)
            {
                e.SerialCode = Serial;
            }

            protected override void OnActivated(ActivatedArgs e)
            {
                Activated.Add(e);
            }

            protected override void OnDeactivated(DeactivatedArgs e)
            {
                Deactivated.Add(e);
            }
        }

        /// <summary>
        /// Runs an activation job. Its last step reports the state change on the application's dispatcher, which
        /// needs a WPF Application (none in a test, and no PresentationFramework under Mono), so it throws there,
        /// and only there: the job must have got that far. The result has been handed to the client before.
        /// </summary>
        private static void RunUntilStateReport(Action job)
        {
            var exception = Assert.ThrowsAny<Exception>(job);
            Assert.Contains("RaiseActivationStateChanged", exception.StackTrace);
        }

        [Fact]
        public void SerialIsRefusedWithTheFailureReason()
        {
            // The server refuses a serial; the SDK's client refuses an empty one before sending it.
            foreach (var (serial, reason) in new[] { ("ABCD-1234-EFGH-5678", ActivationResult.FailedByServer), (" ", ActivationResult.FailedByClient) })
            {
                var client = new SerialClient { Serial = serial };
                AuthorizationService.CurrentClient = client;

                RunUntilStateReport(() => AuthorizationService.Activate(true));

                var result = Assert.Single(client.Activated);
                Assert.Equal(reason, result.Result);
                Assert.NotNull(result.Exception);
                Assert.False(string.IsNullOrEmpty(result.ErrorCode));
                Assert.False(AuthorizationService.State.IsActivated);
            }
        }

        [Fact]
        public void ActivationWithoutSerialDoesNotRegister()
        {
            var client = new SerialClient { Serial = null };
            AuthorizationService.CurrentClient = client;

            RunUntilStateReport(() => AuthorizationService.Activate(true));

            Assert.Empty(client.Activated);
            Assert.False(AuthorizationService.State.IsActivated);
        }

        [Fact]
        public void DeactivationIsRefused()
        {
            var client = new SerialClient();
            AuthorizationService.CurrentClient = client;

            RunUntilStateReport(AuthorizationService.Deactivate);

            var result = Assert.Single(client.Deactivated);
            Assert.Equal(ActivationResult.FailedByClient, result.Result);
            Assert.Null(result.SerialCode);
            Assert.False(AuthorizationService.State.IsActivated);
        }

        [Fact]
        public void VerifyAuthorizationAnswersFalse()
        {
            var client = new SerialClient { Serial = "ABCD-1234-EFGH-5678" };
            AuthorizationService.CurrentClient = client;

            Assert.False(AuthorizationService.VerifyAuthorization(false));
            Assert.Empty(client.Activated);

            // With autoActivate the program's client offers activation, and the serial is refused.
            RunUntilStateReport(() => AuthorizationService.VerifyAuthorization());

            Assert.Equal(ActivationResult.FailedByServer, Assert.Single(client.Activated).Result);
            Assert.False(AuthorizationService.State.IsActivated);
        }
    }
}
