/*
 * Pulls the compressed save from the custom save service with the current access token, then
 * unzips and deserializes it into a GoogleSave. The constructor starts this work as its own
 * coroutine. The object is an IEnumerator whose MoveNext stays true until IsDone is set, so a
 * caller can yield it to wait. When it finishes, Error is set on a failed pull; otherwise save
 * holds the result, or stays null when the service returned no data.
 */
using System;
using System.Collections;

using Thrift.Transport;

using NetworkModel;
using com.selsario.services;

public class GSGroupSaveLoader : IEnumerator
{
    private bool _isDone;

    public bool IsDone
    {
        get { return _isDone; }
        private set { _isDone = value; }
    }

    public string Error;
    public GoogleSave save;

    public GSGroupSaveLoader()
    {
        CoroutineStarter.StartCoroutine(Load());
    }

    private IEnumerator Load()
    {
        byte[] zippedSave = null;
        // An empty or missing payload counts as success with no save, not as an error.
        yield return JcSaveServiceWorker.PullSaveData(JcLoginServiceWorker.GetAccessToken(), response => {
            if (response.Result == SaveServiceResult.Success) {

                if (response.SaveData != null && response.SaveData.Length > 0)
                    zippedSave = response.SaveData;
                else
                    zippedSave = null;
            } else {
                Error = "GSGroupSaveLoader error: " + response.Result;
            }
        });

        if(!String.IsNullOrEmpty(Error)) {
            IsDone = true;
            yield break;
        }

        if(zippedSave != null && zippedSave.Length > 0) {
            yield return ZipUtil.UnZipAsync(zippedSave, result => {
                save = TMemoryBuffer.DeSerialize<GoogleSave>(result);
            });
        }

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
}
