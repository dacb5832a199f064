/*
 * Holds key and receipt pairs in insertion order and writes the whole list as JSON to PlayerPrefs
 * after each add or delete. initData must run first to read it back; otherwise the list starts
 * empty and the next save overwrites what was stored.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.Json;

namespace ReceiptSyori
{
	/// <summary>
	/// Saved purchase receipts by key, oldest first, kept in PlayerPrefs.
	/// </summary>
	public class ReceiptManager : CSingleton<ReceiptManager>
	{
		private const string SAVE_KEY = "receipt_data";

		//! { key, receipt } の一覧
		private List<string[]> m_Receipts = new List<string[]>();

		public void initData()
		{
			string data = PlayerPrefs.GetString(SAVE_KEY);
			// PlayerPrefs gives an empty string when nothing was saved.
			m_Receipts = data == "" ? new List<string[]>() : JsonSerializer.Deserialize<List<string[]>>(data);
		}

		public void add(string data, string key)
		{
			m_Receipts.Add(new string[] { key, data });
			Save();
		}

		public void delete(string key)
		{
			// Only the first match, the oldest receipt with that key, is removed.
			int index = m_Receipts.FindIndex(r => r[0] == key);
			if (index >= 0)
			{
				m_Receipts.RemoveAt(index);
				Save();
			}
		}

		public int getFactor()
		{
			// Counts the receipts under every key.
			return m_Receipts.Count;
		}

		// n 番目 (1 から) のレシート
		public string getData(int n, string key)
		{
			List<string[]> receipts = m_Receipts.FindAll(r => r[0] == key);
			// For example, with three receipts under one key, n = 2 gives the second oldest; n = 0
			// or 4 gives null.
			return n >= 1 && n <= receipts.Count ? receipts[n - 1][1] : null;
		}

		private void Save()
		{
			PlayerPrefs.SetString(SAVE_KEY, JsonSerializer.Serialize(m_Receipts));
		}
	}
}
