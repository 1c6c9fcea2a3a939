namespace TabTale.Zenmenia
{
    /// <summary>
    /// A dress code: its master property and the deputy properties that go with it.
    /// </summary>
    public class DressCode
    {
        private string mMasterProperty;
        private string[] mDeputyProperties;

        public DressCode(string pMasterProperty, string[] pDeputyProperties)
        {
            mMasterProperty = pMasterProperty;
            mDeputyProperties = pDeputyProperties;
        }

        public string getMasterProperty()
        {
            return mMasterProperty;
        }

        public string randomDeputyProperty()
        {
            return mDeputyProperties[UnityEngine.Random.Range(0, mDeputyProperties.Length)];
        }
    }
}
