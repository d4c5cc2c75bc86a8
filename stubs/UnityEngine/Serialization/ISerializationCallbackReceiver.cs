// Stand-in for Unity's UnityEngine.ISerializationCallbackReceiver (the engine is not available here).
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}
