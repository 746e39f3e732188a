// Part of the start (stand-in for the family app's prefabs, not in this repository): the subscription screen (a button
// for each plan and one-time product, "already purchased", login, skip where the view shows it, the spinner), the
// already-purchased view and the open UserDialogManager dialogs, at fixed places on the 1024x768 screen. The screen
// listing shows them; a click in a rect calls what the prefab's button calls. The already-purchased view and a dialog
// cover what is under them.
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvania.Family;
using Ralvania.Family.PurchaseMenu;
using Ralvania.Family.Subscription;
using Ralvania.Family.UserDialogSystem;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace TalreLin.Host
{
	public static class FamilyScreens
	{
		static readonly Rect Full = new Rect(0, 0, 1024, 768), Box = new Rect(262, 234, 500, 300);

		/// <summary>The screen's prefab: the already-purchased view's parts under it, hidden until shown; this app's icon.</summary>
		public static void Build(SubscriptionScreenView screen)
		{
			var view = (AlreadyPurchasedView)FamilyHost.Get(screen, "alreadyPurchasedView");
			GameHost.Fill(view);
			foreach (var part in new[] { "forceUpdateRectTransforms", "ralvaniaAppIcon", "lagacyAppIcon", "crossButton", "backButton", "lagacyVersionInstructions", "alreadyPurchasedLagacyVersionLabel" })
				Part(view, part).SetParent(part.EndsWith("Label") ? Part(view, "lagacyVersionInstructions") : view.transform);
			view.transform.SetParent(screen.transform);
			view.Visible = false;
			((List<AppIcon>)FamilyHost.Get(screen, "appIcons")).Add(new AppIcon { bundleId = Application.identifier, appIcon = Resources.Load<Sprite>("RalvaniaFamily/AppIcon") });
		}

		static Transform Part(Object view, string field) => FamilyHost.Get(view, field) is GameObject go ? go.transform : ((Component)FamilyHost.Get(view, field)).transform;

		static (string, Rect, Action) Button(string label, Rect rect, Action click) => ("FamilyButton " + rect + " \"" + label + "\"", rect, click);

		// From the bottom up: (listed line, or null for a cover; rect; what a click calls).
		static IEnumerable<(string line, Rect rect, Action click)> Items()
		{
			var screen = Object.FindObjectOfType<SubscriptionScreenView>();
			if (screen != null)
			{
				yield return ("SubscriptionScreen buttons " + (screen.ButtonsEnabled ? "enabled" : "disabled"), default, null);
				int row = 0;
				foreach (var plan in screen.SubscriptionPlans ?? Enumerable.Empty<SubscriptionPlanViewData>())
				{
					var code = plan.planCode;
					yield return Button((code + " every " + plan.planIntervalLength + " " + plan.planIntervalUnit + (plan.trialIntervalLength > 0 ? ", trial " + plan.trialIntervalLength + " " + plan.trialIntervalUnit : "") + " " + plan.localizedPriceString).Trim(), new Rect(312, 120 + 90 * row++, 400, 70), () => screen.OnPlanClicked(code));
				}
				foreach (var product in screen.NonConsumables ?? Enumerable.Empty<NonConsumableIAPViewData>())
				{
					var code = product.planCode;
					yield return Button((code + " " + product.localizedPriceString).Trim(), new Rect(312, 120 + 90 * row++, 400, 70), () => screen.OnNonConsumableClicked(code));
				}
				yield return Button("already purchased", new Rect(112, 600, 360, 60), screen.OnAlreadyPurchasedClicked);
				yield return Button(screen.Email ?? "log in", new Rect(552, 600, 360, 60), screen.OnLoginClicked);
				if (screen.SkipButtonVisible)
					yield return Button("skip", new Rect(412, 680, 200, 60), () => screen.OnSkipClicked("subscription_screen"));
				if (screen.SpinnerVisible)
					yield return ("Spinner " + new Rect(462, 420, 100, 100), default, null);
			}
			var purchased = Object.FindObjectOfType<AlreadyPurchasedView>();
			if (purchased != null)
			{
				yield return ("AlreadyPurchasedView " + Full + " [" + ((Image)FamilyHost.Get(purchased, "ralvaniaAppIcon")).sprite?.name + "]", Full, null);
				if (Part(purchased, "lagacyVersionInstructions").gameObject.activeSelf)
					yield return ("FamilyText \"" + ((Text)FamilyHost.Get(purchased, "alreadyPurchasedLagacyVersionLabel")).text + "\" [" + ((Image)FamilyHost.Get(purchased, "lagacyAppIcon")).sprite?.name + "]", default, null);
				if (Part(purchased, "crossButton").gameObject.activeSelf)
					yield return Button("close", new Rect(960, 0, 64, 64), purchased.OnCloseButtonClicked);
				if (Part(purchased, "backButton").gameObject.activeSelf)
					yield return Button("back", new Rect(0, 0, 64, 64), purchased.OnBackButtonClicked);
				yield return Button("log in", new Rect(412, 600, 200, 60), purchased.OnLoginClicked);
			}
			foreach (var dialog in RalvaniaFamilyManager.Instance?.UserDialogManager.Open ?? new UserDialogManager.Dialog[0])
			{
				yield return (null, Full, null);
				yield return ("Dialog " + dialog.Type + " " + Box + " \"" + dialog.Message.Replace("\n", " ") + "\"", Box, null);
				yield return Button(dialog.Button, new Rect(dialog.Type == UserDialogManager.DialogType.Alert ? 412 : 292, 454, 200, 60), () => dialog.Close(true));
				if (dialog.Type != UserDialogManager.DialogType.Alert)
					yield return Button(dialog.Type == UserDialogManager.DialogType.ParentGate ? "cancel" : "buy now", new Rect(532, 454, 200, 60), () => dialog.Close(false));
			}
		}

		public static IEnumerable<string> Lines() => Items().Where(i => i.line != null).Select(i => "  " + i.line);

		/// <summary>The top one under the point takes the click.</summary>
		public static void Click(float x, float y) => Items().LastOrDefault(i => i.rect.Contains(new Vector2(x, y))).click?.Invoke();
	}
}
