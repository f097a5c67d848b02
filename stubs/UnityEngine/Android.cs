// Stand-in for Unity's API: Android Java bridge; every constructor throws because there is no Java VM.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal const string NoVmMessage = "AndroidJavaClass: no Java VM, this is not an Android player";

        protected AndroidJavaObject()
        {
            throw new Exception(NoVmMessage);
        }

        public T GetStatic<T>(string fieldName) => throw new Exception(NoVmMessage);

        public T Call<T>(string methodName, params object[] args) => throw new Exception(NoVmMessage);

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw new Exception(NoVmMessage);
        }
    }
}
