// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security; Unity In-App Purchasing, not served
// here): there is no store key to check a signature against, so CrossPlatformValidator refuses every receipt
// (IAPSecurityException) and Obfuscator decodes nothing (no decoder: DeObfuscate gives an empty array).
// The tangle classes (AppleTangle, GooglePlayTangle) are the game's own and are not declared here.
using System;

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
	}

	public class GooglePlayReceipt : IPurchaseReceipt
	{
		public string productID { get; }
		public string purchaseToken { get; }
	}

	public class AppleInAppPurchaseReceipt : IPurchaseReceipt
	{
		public string productID { get; }
		public DateTime subscriptionExpirationDate { get; }
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			throw new IAPSecurityException("Receipt refused: no store key to validate it against");
		}
	}

	public static class Obfuscator
	{
		public static byte[] DeObfuscate(byte[] data, int[] order, int key) => Array.Empty<byte>();
	}
}
