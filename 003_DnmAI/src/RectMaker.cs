/*
 * Divides an area into fixed-size cells and hands out cells that overlap none of the given
 * rectangles, in random order. Create fills RectTable with cells keyed 0, 1, 2 in row-major order;
 * RandomEmptyRect collects the keys of cells that intersect no used rectangle into IdList and
 * shuffles it; GetRectByIdx(n) returns the cell at position n of that list. Calling GetRectByIdx
 * with 0, 1, 2 and so on therefore yields distinct free cells, and Create and RandomEmptyRect must
 * run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class RectMaker
{
	//一個區塊的index作為Key
    public Dictionary<int, Rect> RectTable;
    protected List<int> IdList;

    public RectMaker()
    {
        RectTable = new Dictionary<int, Rect>();
        IdList = new List<int>();
    }

	//要被包含的物件位置向左向下最遠點，整個區塊Rect的寬,高,分割區塊的寬,分割區塊的(高)
    public void Create(Vector2 vLeftUp,float fW,float fH,float fGridW,float fGridH){
		//防呆
		if ( fW <= 0.0 || fH <= 0.0 || fGridW <= 0.0 || fGridH <= 0.0 ) {
			return ;
		}

        var area = new Rect(vLeftUp.x, vLeftUp.y, fW, fH);
        // Counts round up, so a partial last cell is kept: fW 250 with fGridW 100 gives 3 columns,
        // the last reaching x + 300.
        int nCols = (int)Math.Ceiling(fW / fGridW);
        int nRows = (int)Math.Ceiling(fH / fGridH);
		int nIdx = 0;
        for (int i = 0; i < nRows; i++)
        {
			float fH2 = i * fGridH;
            for (int j = 0; j < nCols; j++)
            {
                //目前已有的物件的寬高 + 要分割的寬高
                float fW2 = j * fGridW;
                float fX = vLeftUp.x + fW2;
                // Each row steps y down from vLeftUp.y by fGridH, while columns step x right by
                // fGridW.
                float fY = vLeftUp.y - fH2;
                var rect = new Rect(fX, fY, fGridW, fGridH);
                int nRectId = nIdx;
                if (RectTable.ContainsKey(nRectId))
                {
                    continue;
                }

				Debug.Log("RectID = " + nRectId + "  { " + rect.x + " , " + rect.y + " )");
                RectTable.Add(nRectId, rect);
				nIdx ++;
            }
        }
    }

	//從所有未使用的Rect區塊之中隨機挑選出可用的作為放置物件的Rect區塊
	//以及杜絕重複使用相同的Rect
    public void RandomEmptyRect(List<Rect> vUsedRect)
    {
        //如果傳進來的值為null就結束 
        if (vUsedRect == null)
        {
            return;
        }
        // A null list returns before IdList is filled, and GetRectByIdx then only returns
        // its fallback. An empty list means every cell is free.
        if (vUsedRect.Count <= 0)
        {
            IdList.AddRange(RectTable.Keys);
            if (IdList.Count > 0)
            {
                IdList.Shuffle();
            }
            return;
        }

        foreach (var kvp in RectTable)
		{
			// 尋找是否和已使用的Rect相交
			bool isAreaUsed = false;
            for (int i = 0; i < vUsedRect.Count; i++)
            {
                var target = vUsedRect[i];

                //已使用過
                isAreaUsed = Intersect(kvp.Value, target);
                if (isAreaUsed)
                {
					Debug.Log("UsedRectID = " + kvp.Key );
                    break;
                }
            }

			//已被使用的Rect則跳過
            if (isAreaUsed)
            {
                continue;
            }
			IdList.Add(kvp.Key);
        }

		//最後將全部的空區塊順序打亂
        if (IdList.Count > 0)
        {
            IdList.Shuffle();
        }
    }

	//隨機取出可以使用的Rect區塊,為了避免Rect被重複使用的狀況發生 
	//所以用index做為迴圈的判斷，確保不會重複使用到相同的Rect區塊
    public Rect GetRectByIdx(int nIdx)
    {
		// Fallback returned for any position that cannot be resolved to a cell.
		Rect rect = new Rect(0, 0, 100, 100);

        if ( IdList == null )
        {
            return rect; ;
        }

        if (nIdx < 0 || nIdx >= IdList.Count)
        {
            return rect;
        }

        int idx = IdList[nIdx];    
        if (!RectTable.ContainsKey(idx))
        {
            return rect; ;
        }

        rect = new Rect(RectTable[idx]);
		Debug.Log ("GetRectByIdx RectID = " + idx ); 
        return rect;
    }

	//判斷兩個區塊是否有交錯
    public static bool Intersect(Rect a, Rect b)
    {
        FlipNegative(ref a);
        FlipNegative(ref b);
        bool aMinXBeforeBMaxX = a.xMin < b.xMax;
        bool aMaxXAfterBMinX = a.xMax > b.xMin;
        bool aMinYBeforeBMaxY = a.yMin < b.yMax;
        bool aMaxYAfterBMinY = a.yMax > b.yMin;

        // Strict comparisons mean rects that only share an edge do not intersect: a at x 0 with
        // width 100 and b at x 100 give a.xMax 100 > b.xMin 100, which is false.
        return aMinXBeforeBMaxX && aMaxXAfterBMinX && aMinYBeforeBMaxY && aMaxYAfterBMinY;
    }

	//防呆，確保Rect的寬高為正數
    public static void FlipNegative(ref Rect r)
    {
        float size;
        if (r.width < 0f)
        {
            float x = r.x;
            // Width -50 at x 10 becomes width 50 at x -40, covering the same span.
            r.width = size = r.width * -1f;
            r.x = x - size;
        }
        if (r.height < 0f)
        {
            float y = r.y;
            r.height = size = r.height * -1f;
            r.y = y - size;
        }
    }
}
