/*
 * Holds the comic blocks found among a page's direct children, sorted by object name, and reveals
 * them up to a chosen index. ReadAt resets every block, marks earlier blocks read and the chosen
 * one unlocked, and keeps later ones locked. It runs the read and unlocked blocks as one sequence
 * whose end triggers the optional callback. blockIndex tracks the block last read, starting at -1,
 * and ReadNext steps it forward by one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 漫畫頁
/// </summary>
public class ComicPage : MonoBehaviour
{
    /// <summary>
    /// 漫畫格列表
    /// </summary>
    private List<ComicBlock> blockList;

    /// <summary>
    /// 行為
    /// </summary>
    private SequenceOperation transition;

    /// <summary>
    /// 漫畫格索引(-1代表尚未開始)
    /// </summary>
    private int blockIndex = -1;

    /// <summary>
    /// 目前讀取漫畫格索引
    /// </summary>
    public int BlockIndex { get { return blockIndex; } }

    /// <summary>
    /// 是否播放中
    /// </summary>
    public bool IsPlaying { get { return (transition != null) ? transition.IsRunning : false; } }

    /// <summary>
    /// 漫畫格的數量
    /// </summary>
    public int BlockNum { get { return blockList.Count; } }

    /// <summary>
    /// 判斷漫畫是否已經讀完
    /// </summary>
    public bool IsEnd { get { return blockIndex >= blockList.Count - 1; } }

    /// <summary>
    /// 漫畫格清單
    /// </summary>
    public List<ComicBlock> BlockList { get { return blockList; } }

    /// <summary>
    /// The list is created here so BlockNum and IsEnd work even before Awake has filled it.
    /// </summary>
    public ComicPage()
    {
        blockList = new List<ComicBlock>();
    }
    /// <summary>
    /// 初始化
    /// </summary>
    void Awake()
    {
        Transform thisTrans = GetComponent<Transform>();
        for (int i = 0, iMax = thisTrans.childCount; i < iMax; ++i)
        {
            Transform chidTrans = thisTrans.GetChild(i);
            ComicBlock block = chidTrans.GetComponent<ComicBlock>();
            if (block != null)
            {
                blockList.Add(block);
            }
        }

        // Names are compared as strings, so a block named 10 sorts before one named 2; block order
        // depends entirely on how the children are named.
        blockList.Sort((x, y) => {
            return x.name.CompareTo(y.name);
        });
    }

    /// <summary>
    /// 停止漫畫的動畫
    /// </summary>
    public void Stop()
    {
        if (transition == null)
        {
            return;
        }
        transition.Stop();
    }

    /// <summary>
    /// 初始化
    /// <para>清空及初始化漫畫的狀態</para>
    /// </summary>
    public void ResetContent()
    {
        if (IsPlaying)
        {
            Stop();
        }

        // -1 means no block has been read yet, so ReadNext moves to block 0 next.
        blockIndex = -1;
        foreach (var block in blockList)
        {
            block.ResetContent();
        }
    }

    /// <summary>
    /// 切換到下一個漫畫格
    /// </summary>
    /// <param name="useTransition"></param>
    public void ReadNext(bool useTransition, Action callback = null)
    {
        int nextIndex = blockIndex + 1;
        // At the last block, or with no blocks, ReadNext does nothing and the callback is never
        // called.
        if (nextIndex >= BlockNum)
        {
            return;
        }
        ReadAt(nextIndex, useTransition, callback);
    }

    /// <summary>
    /// 讀取指定的漫畫格，如果之前的漫畫格會改變為全彩狀態
    /// </summary>
    /// <param name="index"></param>
    /// <param name="useTransition"></param>
    public void ReadAt(int index, bool useTransition, Action callback = null)
    {
        int blockCount = blockList.Count;
        if (IsPlaying)
        {
            Stop();
        }

        ResetContent();
        transition = new SequenceOperation();
        // The index is not range checked. An index at or past the block count marks every block
        // read, as ComicPlayer does for a cleared scene; a negative index leaves all blocks
        // locked.
        blockIndex = index;   
        for (int i = 0; i < blockCount; ++i)
        {
            ComicBlock block = blockList[i];
            if (i < blockIndex)
            {
                block.ChangeState(ComicBlockState.Readed, useTransition);
                transition.Add(block);
            }
            else if (i == blockIndex)
            {
                block.ChangeState(ComicBlockState.Unlock, useTransition);
                transition.Add(block);
            }
            else
            {
                // Later blocks never animate and are not added to the sequence, so they switch to
                // locked immediately.
                block.ChangeState(ComicBlockState.Locked, false);
            }     
        }

        // The callback runs when the sequence of read and unlocked blocks reports completion.
        transition.Execute((op) => {
            if (callback != null)
            {
                callback();
            }
        });
    }
}
