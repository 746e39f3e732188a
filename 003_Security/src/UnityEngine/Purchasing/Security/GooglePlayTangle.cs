#if UNITY_ANDROID || UNITY_IPHONE || UNITY_STANDALONE_OSX || UNITY_TVOS
namespace UnityEngine.Purchasing.Security {
    public class GooglePlayTangle
    {
        private static byte[] data = System.Convert.FromBase64String("IBi8jAVx8am8YtM28poZaKbzVc9ZoOrxAaiz5S58xXGCGRUStFBqidersReVgUyk/4OZFYnx/DDKVM3qiXIYRgsxm8aXvUUVU8dnDA0Hneol+zLT2/w59jeuddx3DqhTn2txHPlft0/ELeJ/minyqncqtdC4pi5380HC4fPOxcrpRYtFNM7CwsLGw8BBwszD80HCycFBwsLDR08XnR/w1U/YQSfkQFNOgQJN6f7H8VD14mWuJtkafPAO3Bqil9moqGPeZGo+trHqGMgPG+0zNRyJpyZIz+qfBJ9j8tq0fEAlgLqTdCJCdmu2buWMJlJAvEO6CsD521r/gq1Tpwktf/fQk5UwPuQG0zmtEHEaj3jjIVbd0DHt4Z3nb7BP4JhydsHAwsPC");
        private static int[] order = new int[] { 10,2,13,6,8,7,10,13,10,11,11,11,13,13,14 };
        private static int key = 195;

        public static readonly bool IsPopulated = true;

        public static byte[] Data() {
        	if (IsPopulated == false)
        		return null;
            return Obfuscator.DeObfuscate(data, order, key);
        }
    }
}
#endif
