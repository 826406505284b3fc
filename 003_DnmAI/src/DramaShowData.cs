/*
 * Pairs a drama ID with a callback run when that drama closes.
 */
using UnityEngine;
using System;

public class DramaShowData {
    public int dramaID;
    public Action completeCallback;
    public DramaShowData()
    {

    }

}
