/*
 * Runs a function on a new thread for each job and queues its result together with a completion
 * callback. Whichever thread calls DoWork later invokes those callbacks one per call, in the order
 * the workers finished.
 */
using System;


using System.Collections.Generic;

using System.Threading;

public class ThreadHelper {
    private object syncRoot = new object();
    /// <summary>
    /// Finished jobs awaiting their callback, shared between worker threads and DoWork under
    /// syncRoot.
    /// </summary>
    private List<tagThreadParamRet> results = new List<tagThreadParamRet>();

    /// <summary>
    /// Worker body. HandleFunc runs outside the lock, and only the enqueue of its result is
    /// synchronized.
    /// </summary>
    private void MyThread(object obj) {
        tagThreadParam param = (tagThreadParam)obj;
        object afterData = param.HandleFunc(param.BeforeData);
        lock (syncRoot) {
            tagThreadParamRet item = new tagThreadParamRet {
                AfterData = afterData,
                EndFunc = param.EndFunc
            };
            results.Add(item);
        }
    }


    /// <summary>
    /// Every call starts its own dedicated thread; nothing is pooled or limited.
    /// </summary>
    public void CreateWork(Func<object, object> HandleFunc, Action<object> EndFunc, object Data = null) {
        tagThreadParam obj = new tagThreadParam();
        obj.HandleFunc = HandleFunc;
        obj.EndFunc = EndFunc;
        obj.BeforeData = Data;
        Thread thread = new Thread(MyThread);
        thread.Start(obj);
    }


    /// <summary>
    /// Runs at most one callback per call, and it runs while holding syncRoot. A worker finishing
    /// meanwhile waits until the callback returns.
    /// </summary>
    public void DoWork() {
        tagThreadParamRet ret = default;
        lock (syncRoot) {
            if (results.Count > 0) {
                ret = results[0];
                results.RemoveAt(0);
                ret.EndFunc(ret.AfterData);
            }
        }
    }

    protected class tagThreadParamRet {
        public Action<object> EndFunc;

        public object AfterData;
    }

    public class tagThreadParam {
        public Func<object, object> HandleFunc;

        public Action<object> EndFunc;

        public object BeforeData;
    }
}
