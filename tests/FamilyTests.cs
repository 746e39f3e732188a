using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralvania.Family;
using Ralvania.Family.DeepLink;
using Ralvania.Family.Subscription;
using Ralvania.Family.UserDialogSystem;
using TalreLin.Analytics;
using TalreLin.Host;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace TalreLin.Tests
{
	/// <summary>The family host: subscription screen, purchase, restore, receipts, deep links.</summary>
	public class FamilyTests : GameTest
	{
		static readonly string Monthly = Application.identifier + ".monthly", OneTime = Application.identifier + ".one_time_app_purchase";

		static RalvaniaFamilyManager Manager => RalvaniaFamilyManager.Instance;
		static SubscriptionScreenView View => Object.FindObjectOfType<SubscriptionScreenView>();
		static IEnumerable<string> Events => ((DebugLogAnalytics)Manager.Analytics).Events.Select(e => e.Key);

		// The player's answer to the popup on top (parent gate: passed; alert: its button).
		static string Answer(UserDialogManager.DialogType type, bool choice)
		{
			var dialog = Manager.UserDialogManager.Open.Last();
			Assert.Equal(type, dialog.Type);
			dialog.Close(choice);
			GameHost.Wait(1f);
			return dialog.Message;
		}

		void AssertUnpaid()
		{
			Assert.Equal(SessionData.AccessType.None, Manager.Session.Data.accessType);
			Assert.False(Manager.AccessService.HasPaidAccessToGame);
			Assert.DoesNotContain("New Payment", Events);
			Assert.Contains("scenes: RalvaniaFamilyGameMenu", Screen());
		}

		[Fact]
		public void FamilyStartShowsTheStorePlansUnpaid()
		{
			Start("Ralvania");
			NoErrors();
			Assert.Equal("scenes: RalvaniaFamilyGameMenu", Screen().Split('\n')[0].Trim());
			Assert.False(View.SpinnerVisible);
			Assert.Equal(new[] { Monthly, Application.identifier + ".yearly" }, View.SubscriptionPlans.Select(p => p.planCode));
			Assert.Equal(new[] { OneTime }, View.NonConsumables.Select(p => p.planCode));
			AssertUnpaid();
		}

		[Fact]
		public void PurchaseEndsUnpaidAndReEnablesTheButtons()
		{
			Start("Ralvania");
			View.OnPlanClicked(Monthly);
			Assert.False(View.ButtonsEnabled);
			Answer(UserDialogManager.DialogType.ParentGate, true);
			Assert.Contains("PurchasingUnavailable", Answer(UserDialogManager.DialogType.Alert, true));
			Assert.True(View.ButtonsEnabled);
			Assert.Contains("New Subscription Error", Events);
			AssertUnpaid();
			NoErrors();
		}

		[Fact]
		public void FailedParentGateBuysNothing()
		{
			Start("Ralvania");
			View.OnPlanClicked(Monthly);
			Answer(UserDialogManager.DialogType.ParentGate, false);
			Assert.True(View.ButtonsEnabled);
			Assert.Contains("Failed Age Verification Buying Subscriptions", Events);
			Assert.DoesNotContain("New Subscription Error", Events);
			AssertUnpaid();
		}

		[Fact]
		public void RestoreWithNothingToRestoreGoesBackToTheSubscriptionMenu()
		{
			Start("Ralvania");
			var before = View;
			View.OnAlreadyPurchasedClicked();
			GameHost.Wait(1f);
			Assert.Contains("No Purchases to Restore", Events);
			Assert.Empty(Manager.UserDialogManager.Open);
			Assert.NotSame(before, View);
			AssertUnpaid();
			NoErrors();
		}

		[Fact]
		public void ValidLookingReceiptIsRefused()
		{
			Start("Ralvania");
			UnityPurchasing.TestReceipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"GPA.1\",\"Payload\":\"{}\"}";
			View.OnNonConsumableClicked(OneTime);
			Answer(UserDialogManager.DialogType.ParentGate, true);
			Assert.Contains("receipt for " + OneTime + " is not valid", Answer(UserDialogManager.DialogType.Alert, true));
			Assert.Contains("New OneTime Purchase Error", Events);
			AssertUnpaid();

			// The refused purchase gives no access on the next start either.
			Start("Ralvania");
			AssertUnpaid();
		}

		[Fact]
		public void ProfileWonOnOneDeviceReachesAnotherThroughTheBackEnd()
		{
			string first = Path.Combine(Data, "first"), second = Path.Combine(Data, "second"), backend = Path.Combine(Data, "backend");
			foreach (var device in new[] { first, second })
			{
				// Each device has saved the free play chosen after the family's intro.
				Directory.CreateDirectory(device);
				File.WriteAllText(Path.Combine(device, "PlayerPrefs.json"), "{\"RalvaniaFamilySession\":\"{\\\"accessType\\\":3}\"}");
			}
			GameHost.Start(first, "Ralvania", backendDir: backend);
			PlayLevel(0, "00", 2);
			GameHost.Drag(Card(false, 1).x, Card(false, 1).y, Card(true, 0).x, Card(true, 0).y);
			GameHost.Wait(6);
			EngineHost.SendApplicationPause(true);
			EngineHost.SendApplicationPause(false);
			GameHost.Wait(1);
			Assert.Contains("\"levelsComplete\":1", File.ReadAllText(Path.Combine(backend, "auto.metadata.json")).Replace("\\", ""));

			// The second device plays at once, so the copy waits for the end of the play session (the parent area).
			GameHost.Start(second, "Ralvania", backendDir: backend);
			GameHost.Wait(0.5f);
			var save = Path.Combine(second, "data", "profile_auto.json");
			Assert.False(File.Exists(save));
			GameHost.Click(896, 720);
			GameHost.Wait(1);
			Assert.Contains("{\"name\":\"00\",\"stars\":3", File.ReadAllText(save).Replace("\\", ""));
			NoErrors();
		}

		[Fact]
		public void DeepLinkReachesItsListener()
		{
			var listener = new Listener();
			var links = new DeepLinkManager();
			links.AddListener(listener);
			EngineHost.RaiseDeepLink("family://open?game=algebra");
			links.HandleLaunchUrl();
			links.Dispose();
			EngineHost.RaiseDeepLink("family://late");
			Assert.Equal(new[] { "activated family://open?game=algebra", "launch family://open?game=algebra", "disposed" }, listener.Calls);
		}

		class Listener : IDeepLinkListener
		{
			public readonly List<string> Calls = new List<string>();
			public void OnLaunchWithDeepLink(string url) => Calls.Add("launch " + url);
			public void OnDeepLinkActivated(string url) => Calls.Add("activated " + url);
			public void Dispose() => Calls.Add("disposed");
		}
	}
}
