/*
 * Types a message into MessageField page by page. OnShow wraps the text into lines using the
 * label's own wrapping, and OnShowLater resets to the first page. ShowPage wraps that page's lines
 * in a color tag. Update then reveals one more character every PerWordDuration seconds of real
 * time and raises ShowPageEndEvent when the page is complete. NextPage and ShowAllText first
 * finish a page that is still typing, and only a later NextPage moves on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIChatBox : UIView
{
	//忽略行與行間距，直接強制換頁
	private const string COMMAND_NEXT_PAGE = "\\p";

	public int PageLineNum = 3;
	//文字出現速度
	public float PerWordDuration = 0.1f;
	public UILabel MessageField;
	public Color DefaultTextColor = Color.black;

	private List<string> messageLines;
	private int lineIndex;

	private int currentIndex;
	private float timeLeft;
	private bool isRunning;
	private string sourceText;

	public event Action ShowPageEndEvent;

	public bool IsRunning
	{
		get { return isRunning; }
	}

	protected override void OnShow(object info)
	{
		var str = Convert.ToString(info);
		messageLines = ConvertToLines(str, MessageField);
	}

	/// <summary>
	/// 是否已至最後，不論是否看完
	/// </summary>
	public bool IsEnd
	{
		get { return IsRunning ? false : NowPage == TotalPage; }
	}

	/// <summary>
	/// 該次顯示文字的總頁數
	/// </summary>
	public int TotalPage
	{
		// Rounds up: 7 lines at 3 per page give 3 pages.
		get { return messageLines == null ? 0 : Mathf.CeilToInt((float)messageLines.Count / PageLineNum); }
	}

	/// <summary>
	/// 顯示文字目前所在頁數
	/// </summary>
	public int NowPage
	{
		// Example: lineIndex 3 with 3 lines per page is page 2.
		get { return Mathf.FloorToInt(lineIndex / PageLineNum) + 1; }
	}

	/// <summary>
	/// 初次被開啟前的下一個複寫方法
	/// </summary>
	protected override void OnShowLater()
	{
		lineIndex = 0;
		ShowPage();
	}

	protected override void OnReset()
	{
		Clean();
	}

	protected override void OnHideLater()
	{
		Clean();
	}

	protected override void OnHide()
	{
	}

	/// <summary>
	/// 清除顯示內容
	/// </summary>
	public void Clean()
	{
		StopWordEffect();
		MessageField.text = string.Empty;
	}

	private void StopWordEffect()
	{
		isRunning = false;
		sourceText = null;
	}

	/// <summary>
	/// 顯示下頁文字，若文字表演未停止時會先停止表演後再顯示下頁
	/// </summary>
	public void NextPage()
	{
		if (IsRunning)
		{
			ShowAllText();
			return;
		}

		if (messageLines == null)
		{
			return;
		}

		var next = lineIndex + PageLineNum;
		// Capped at the last line index, so on the final page next falls short of a full page
		// step and the call does nothing.
		next = Math.Min(next, messageLines.Count - 1);
		if (next == lineIndex || next < lineIndex + PageLineNum)
		{
			return;
		}

		lineIndex = next;
		ShowPage();
	}

	private void ShowPage()
	{
		var bf = new StringBuilder();
		// Builds an [rrggbb] color tag with two hex digits per channel. For example, a channel of
		// 0.05 gives 12, which is hex c, padded to 0c.
		var colorR = Mathf.FloorToInt(DefaultTextColor.r * 255);
		var colorG = Mathf.FloorToInt(DefaultTextColor.g * 255);
		var colorB = Mathf.FloorToInt(DefaultTextColor.b * 255);
		bf.Append("[");
		var str = Convert.ToString(colorR, 16);
		if (str.Length == 1)
		{
			str = "0" + str;
		}
		bf.Append(str);
		str = Convert.ToString(colorG, 16);
		if (str.Length == 1)
		{
			str = "0" + str;
		}
		bf.Append(str);
		str = Convert.ToString(colorB, 16);
		if (str.Length == 1)
		{
			str = "0" + str;
		}
		bf.Append(str);
		bf.Append("]");
		var count = messageLines.Count;
		count = Math.Min(lineIndex + PageLineNum, count);
		for (var i = lineIndex; i < count; i++)
		{
			// Skips the null lines that ConvertToLines adds as page padding.
			if (string.IsNullOrEmpty(messageLines[i]))
			{
				continue;
			}
			bf.AppendLine(messageLines[i]);
		}
		bf.Append("[-]");
		PlayWordEffect(bf.ToString());
	}

	private void PlayWordEffect(string msg)
	{
		if (!string.IsNullOrEmpty(msg))
		{
			sourceText = msg;
			currentIndex = 0;
			timeLeft = 0;
			isRunning = true;
		}
		else
		{
			ShowMessageEndHandler();
		}
	}

	private void Update()
	{
		if (!isRunning)
		{
			return;
		}

		timeLeft += RealTime.deltaTime;
		if (timeLeft < PerWordDuration)
		{
			return;
		}

		timeLeft = 0;
		if (currentIndex < sourceText.Length)
		{
			var c = sourceText[currentIndex];
			// 略過顏色設定指令，因為這些會依目前這一頁的狀況決定插入這些字元後才顯示。
			while (c == '[')
			{
				var nextColon = sourceText.IndexOf(']', currentIndex + 1);
				if (nextColon == -1)
				{
					break;
				}

				currentIndex = nextColon + 1;
				if (currentIndex >= sourceText.Length)
				{
					break;
				}
				c = sourceText[currentIndex];
			}

			// Shows everything before currentIndex. A tag is jumped over whole, so markup never
			// appears half-typed.
			MessageField.text = sourceText.Substring(0, currentIndex);
			currentIndex++;
		}
		else
		{
			ShowMessageEndHandler();
		}
	}

	private List<string> ConvertToLines(string msg, UILabel label)
	{
		label.text = msg;
		label.ProcessText();

		var temp = msg.Replace("\\n", "\n");
		// Puts each page-break command on a line of its own so it can still be found after
		// wrapping.
		temp = temp.Replace(COMMAND_NEXT_PAGE, "\n" + COMMAND_NEXT_PAGE + "\n");
		var theight = label.height;
		// Raises the height so wrapping is not cut off by the label's size, then restores it
		// afterwards.
		label.height = 20000;
		label.UpdateNGUIText();
		NGUIText.WrapText(temp, out msg);
		label.height = theight;
		var lines = new List<string>(msg.Split('\n'));
		for (var i = 0; i < lines.Count; i++)
		{
			if (!lines[i].Contains(COMMAND_NEXT_PAGE))
			{
				continue;
			}
			// Example with 3 lines per page: a marker at index 4 is removed and i becomes 3, so
			// number is 3 - 0 - 1 = 2. Two nulls go in at 4 and 5, and the next text starts at 6,
			// the first line of page 3.
			lines.RemoveAt(i);
			i--;
			var number = PageLineNum - (i % PageLineNum) - 1;
			for (var j = 0; j < number; j++)
			{
				lines.Insert(i + 1, null);
			}
			i += number;
		}
		label.text = string.Empty;
		return lines;
	}

	public void ShowAllText()
	{
		if (!isRunning)
		{
			return;
		}
		// Shows the whole page, tags included, and ends the effect at once.
		MessageField.text = sourceText;
		StopWordEffect();
		ShowMessageEndHandler();
	}

	private void ShowMessageEndHandler()
	{
		StopWordEffect();
		if (ShowPageEndEvent != null)
		{
			ShowPageEndEvent();
		}
	}
}
