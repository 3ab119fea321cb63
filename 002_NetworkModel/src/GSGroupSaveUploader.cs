/*
 * Serializes a GoogleSave, compresses it and pushes it to the custom save service, and works as a
 * yieldable IEnumerator in the same way as GSGroupSaveLoader. Error holds the compression or
 * service failure text. The static SubmitedMD5Cache receives a base64 MD5 of the compressed bytes
 * when the attempt ends, and GSGroupSaveManager keeps it only when Error is empty. The static
 * allowPush flag is the gate the manager checks before any push.
 */
using System.Collections;

using NetworkModel;
using Thrift.Transport;

using UnityEngine;
using com.selsario.services;

public class GSGroupSaveUploader : IEnumerator
{
    private bool _isDone;

    public bool IsDone
    {
        get { return _isDone; }
        private set { _isDone = value; }
    }

    public string Error;
    public GoogleSave GoogleSave;
    public static bool allowPush = false;

    public GSGroupSaveUploader(GoogleSave googleSave)
    {
        GoogleSave = googleSave;
        CoroutineStarter.StartCoroutine(Upload());
    }

    private IEnumerator Upload()
    {
        byte[] data = TMemoryBuffer.Serialize(GoogleSave);
        byte[] zippedData = null;

        yield return ZipUtil.ZipAsync(data, bytes => {
            zippedData = bytes;
        });

        if(zippedData == null || zippedData.Length == 0) {
            Error = "eror on compress";
        } else {
            yield return JcSaveServiceWorker.PushSaveData(zippedData, JcLoginServiceWorker.GetAccessToken(), result =>
            {
                if (result == SaveServiceResult.Success) {
                } else {
                    Error = result.ToString();
                }
            });
        }

        SubmitedMD5Cache = MD5Util.GetMD5InBase64(zippedData);

        IsDone = true;
    }

    // IEnumerator        
    public object Current
    {
        get { return null; }
    }

    public bool MoveNext()
    {
        return !IsDone;
    }

    public void Reset() { }

    public static string SubmitedMD5Cache = null;
}
