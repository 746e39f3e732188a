/*
 * Starts the family host and checks its store screen and account flows: the listed plans, a
 * purchase behind the parent gate, skipping to free play, restoring, a refused receipt, a profile
 * carried between two devices through a shared back-end folder, and deep links. Assertions read
 * the screen dump, the session's access type, the access service and the names of analytics
 * events. Popups are answered by Answer at fixed button positions, and AssertUnpaid is the end
 * state the store tests check: no access, no payment event, the family game menu on screen.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralvania.Family;
using Ralvania.Family.DeepLink;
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
		/// <summary>
		/// Product ids are the application identifier with a plan suffix, as the plan buttons'
		/// labels show them.
		/// </summary>
		static readonly string Monthly = Application.identifier + ".monthly", OneTime = Application.identifier + ".one_time_app_purchase";

		static RalvaniaFamilyManager Manager => RalvaniaFamilyManager.Instance;
		/// <summary>
		/// The host's analytics must be DebugLogAnalytics or the cast throws; only event names are
		/// kept, so tests check that an event happened, not its data.
		/// </summary>
		static IEnumerable<string> Events => ((DebugLogAnalytics)Manager.Analytics).Events.Select(e => e.Key);
		/// <summary>
		/// A label is the text between the first two double quotes of each FamilyButton line in the
		/// dump, in screen order.
		/// </summary>
		static IEnumerable<string> Labels => Screen().Split('\n').Where(l => l.Contains("FamilyButton")).Select(l => l.Split('"')[1]);

		// The player's answer to the popup on top, by its buttons (parent gate: ok passes, cancel fails; alert: its button).
		static string Answer(UserDialogManager.DialogType type, bool choice)
		{
			// The last dialog line in the dump is the popup on top; its text is returned so
			// callers can check the message.
			var dialog = Screen().Split('\n').Last(l => l.Contains("Dialog "));
			Assert.Contains("Dialog " + type, dialog);
			// An alert has one centred button; other dialogs have ok on the left and cancel on the
			// right, all on the same row.
			GameHost.Click(type == UserDialogManager.DialogType.Alert ? 512 : choice ? 392 : 632, 484);
			GameHost.Wait(1f);
			return dialog;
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
			Assert.DoesNotContain("Spinner", Screen());
			Assert.Equal(new[] { Monthly + " every 1 MONTHS", Application.identifier + ".yearly every 1 YEARS", OneTime, "already purchased", "log in" }, Labels);
			AssertUnpaid();
		}

		[Fact]
		public void PurchaseEndsUnpaidAndReEnablesTheButtons()
		{
			Start("Ralvania");
			GameHost.Click(512, 155);
			// Pressing a plan disables the screen's buttons until the purchase flow ends, here
			// with the purchasing-unavailable alert.
			Assert.Contains("SubscriptionScreen buttons disabled", Screen());
			var gate = Answer(UserDialogManager.DialogType.ParentGate, true);
			Assert.Contains("\"This part is for grown-ups. Ask a parent to go on.\"", gate);
			// The gate shows its text, not the key it is looked up by.
			Assert.DoesNotContain("parent_gate", gate);
			Assert.Contains("PurchasingUnavailable", Answer(UserDialogManager.DialogType.Alert, true));
			Assert.Contains("SubscriptionScreen buttons enabled", Screen());
			Assert.Contains("New Subscription Error", Events);
			AssertUnpaid();
			NoErrors();
		}

		// The prefab's skip button (shown when the settings offer free play after the intro): the free-play popup, whose
		// choice is kept for the next start.
		[Fact]
		public void SkipPaymentOffersFreePlayAndKeepsTheChoice()
		{
			Start("Ralvania");
			Object.FindObjectOfType<Ralvania.Family.Subscription.SubscriptionScreenView>().OnSkipClicked("subscription_screen");
			GameHost.Wait(1f);
			Assert.Contains("Play some levels for free", Answer(UserDialogManager.DialogType.FreeplayInfo, true));
			Assert.Equal(SessionData.AccessType.FreePlayAfterIntroFlow, Manager.Session.Data.accessType);
			Start("Ralvania");
			Assert.Contains("scenes: ProfileContext, Intro", Screen());
		}

		[Fact]
		public void FailedParentGateBuysNothing()
		{
			Start("Ralvania");
			GameHost.Click(512, 155);
			Answer(UserDialogManager.DialogType.ParentGate, false);
			Assert.Contains("SubscriptionScreen buttons enabled", Screen());
			// A cancelled gate logs the failed verification and never reaches the store, so no
			// purchase error is logged.
			Assert.Contains("Failed Age Verification Buying Subscriptions", Events);
			Assert.DoesNotContain("New Subscription Error", Events);
			AssertUnpaid();
		}

		[Fact]
		public void RestoreWithNothingToRestoreShowsTheAlreadyPurchasedView()
		{
			Start("Ralvania");
			GameHost.Click(292, 630);
			GameHost.Wait(1f);
			Assert.Contains("No Purchases to Restore", Events);
			Assert.Contains("AlreadyPurchasedView (x:0.00, y:0.00, width:1024.00, height:768.00) [AppIcon]", Screen());
			// The plan screen's five buttons stay in the dump under the view, so the view's own
			// buttons come after them.
			Assert.Equal(new[] { "back", "log in" }, Labels.Skip(5));
			GameHost.Click(32, 32);
			Assert.DoesNotContain("AlreadyPurchasedView", Screen());
			Assert.Contains("SubscriptionScreen buttons enabled", Screen());
			AssertUnpaid();
			NoErrors();
		}

		[Fact]
		public void ValidLookingReceiptIsRefused()
		{
			Start("Ralvania");
			// Set before the one-time button is pressed; the alert then refuses it and names the
			// product id.
			UnityPurchasing.TestReceipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"GPA.1\",\"Payload\":\"{}\"}";
			GameHost.Click(512, 335);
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
			// Each device keeps its own data folder; only the back-end folder is shared.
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
			// Back on the Intro, Play and chapter 1: its level menu (the played profile's view data).
			GameHost.Key(KeyCode.Escape);
			GameHost.Wait(3);
			GameHost.Click(512, 450);
			GameHost.Wait(3);
			GameHost.Click(312, 170);
			GameHost.Wait(3);
			Assert.Contains("scenes: ProfileContext, ScMenuLevel", Screen());
			NoErrors();
			// The back-end metadata is read only after a pause and resume, and then shows the one
			// completed level; backslashes are removed to read the nested JSON.
			EngineHost.SendApplicationPause(true);
			EngineHost.SendApplicationPause(false);
			GameHost.Wait(1);
			Assert.Contains("\"levelsComplete\":1", File.ReadAllText(Path.Combine(backend, "auto.metadata.json")).Replace("\\", ""));

			// The second device plays at once, so the copy waits for the end of the play session (the parent area).
			GameHost.Start(second, "Ralvania", backendDir: backend);
			GameHost.Wait(0.5f);
			var save = Path.Combine(second, "data", "profile_auto.json");
			// Right after start the second device has no local save of the profile.
			Assert.False(File.Exists(save));
			GameHost.Click(896, 720);
			GameHost.Wait(1);
			// Once the parent area is entered, the save holds level 00 with 3 stars, copied from
			// the back end.
			Assert.Contains("{\"name\":\"00\",\"stars\":3", File.ReadAllText(save).Replace("\\", ""));
			NoErrors();
		}

		[Fact]
		public void DeepLinkReachesItsListener()
		{
			// The link raised before HandleLaunchUrl reaches the listener both as activated and as
			// the launch link; Dispose tells the listener once, and a link raised after it is not
			// recorded.
			var listener = new Listener();
			var links = new DeepLinkManager();
			links.AddListener(listener);
			EngineHost.RaiseDeepLink("family://open?game=algebra");
			links.HandleLaunchUrl();
			links.Dispose();
			EngineHost.RaiseDeepLink("family://late");
			Assert.Equal(new[] { "activated family://open?game=algebra", "launch family://open?game=algebra", "disposed" }, listener.Calls);
		}

		/// <summary>
		/// Records each callback as a string, in the order they arrive.
		/// </summary>
		class Listener : IDeepLinkListener
		{
			public readonly List<string> Calls = new List<string>();
			public void OnLaunchWithDeepLink(string url) => Calls.Add("launch " + url);
			public void OnDeepLinkActivated(string url) => Calls.Add("activated " + url);
			public void Dispose() => Calls.Add("disposed");
		}
	}
}
