using UnityEngine;
using Evmevan.BRIDATEC.Common;
#if UNITY_ANDROID
using Evmevan.BRIDATEC.Android;
#endif

namespace Evmevan.BRIDATEC.Platforms 
{
    internal class BRIDATECClientFactory 
    {
        public static IAPCPClient buildBRIDATECClient()
        {
            IAPCPClient bridatecClient;
#if UNITY_EDITOR
            bridatecClient = new NullBRIDATECClient();
#elif UNITY_ANDROID
            bridatecClient = new BRIDATECClient();
#elif UNITY_IOS
            bridatecClient = new NullBRIDATECClient();
#else
            Debug.Log("*** BRIDATECClient: unsupported platform");
            bridatecClient = new NullBRIDATECClient();
#endif
            return bridatecClient;
        }
    }
    
}
