using System;
using System.Collections.Generic;
using System.IO;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Player
{
	/// <summary>
	/// Chapter files of the level editor and of the map menu. A map is {"background": path, "foreground": path,
	/// "nodes": [{"id": int, "position": [x, y], "next": [ids]}]}, positions in the standard space.
	/// </summary>
	public static class ScCreateLvl
	{
		public class LvlNode
		{
			public int m_LvlID;
			public Vector2 m_IcoPosition;
			public List<LvlNode> m_LNodesNext = new List<LvlNode>();
			public List<LvlNode> m_LNodesPrec = new List<LvlNode>();
		}

		// Folder of the chapter being edited, and its background and foreground resource paths.
		public static string m_DataChapterPath = "";
		public static string m_FondLevelName = "";
		public static string m_ForegroundName = "";

		public static bool DecodeChapterInfoFromJSON(string _Json, out string _Background, out string _Foreground, out List<LvlNode> _LNodes)
		{
			IDictionary<string, object> data = _Json == null ? null : Json.Deserialize(_Json) as IDictionary<string, object>;
			_Background = data != null && data.ContainsKey("background") ? (string)data["background"] : "";
			_Foreground = data != null && data.ContainsKey("foreground") ? (string)data["foreground"] : "";
			DecodeNodes(data, out _LNodes);
			return data != null;
		}

		public static void DecodeNodesFromJSON(string _Json, out List<LvlNode> _LNodes)
		{
			DecodeNodes(_Json == null ? null : Json.Deserialize(_Json) as IDictionary<string, object>, out _LNodes);
		}

		private static void DecodeNodes(IDictionary<string, object> _Data, out List<LvlNode> _LNodes)
		{
			_LNodes = new List<LvlNode>();
			if (_Data == null || !_Data.ContainsKey("nodes"))
				return;
			List<object> nodes = (List<object>)_Data["nodes"];
			Dictionary<int, LvlNode> byId = new Dictionary<int, LvlNode>();
			foreach (IDictionary<string, object> item in nodes)
			{
				List<object> pos = (List<object>)item["position"];
				LvlNode node = new LvlNode { m_LvlID = Convert.ToInt32(item["id"]), m_IcoPosition = new Vector2(Convert.ToSingle(pos[0]), Convert.ToSingle(pos[1])) };
				byId[node.m_LvlID] = node;
				_LNodes.Add(node);
			}
			// Links are made once every node exists, each in both directions.
			for (int i = 0; i < nodes.Count; i++)
			{
				foreach (object id in (List<object>)((IDictionary<string, object>)nodes[i])["next"])
				{
					LvlNode next = byId[Convert.ToInt32(id)];
					_LNodes[i].m_LNodesNext.Add(next);
					next.m_LNodesPrec.Add(_LNodes[i]);
				}
			}
		}

		/// <summary>
		/// Writes the edited levels (BtFinder.m_LPto) to "Levels.txt" in the chapter folder and, beside it,
		/// "MenuLevel.txt": a map with one node per level, chained in order, eight to a row.
		/// </summary>
		public static void SaveAndGenerateFiles(string _ChapterPath, string _Fond, string _Foreground)
		{
			if (string.IsNullOrEmpty(_ChapterPath))
				return;
			List<object> levels = new List<object>();
			List<object> nodes = new List<object>();
			for (int i = 0; i < BtFinder.m_LPto.Count; i++)
			{
				levels.Add(BtFinder.m_LPto[i].DataToJson());
				List<object> next = new List<object>();
				if (i + 1 < BtFinder.m_LPto.Count)
					next.Add(i + 1);
				nodes.Add(new Dictionary<string, object> { { "id", i }, { "position", new List<object> { 100 + (i % 8) * 110, 150 + (i / 8) * 150 } }, { "next", next } });
			}
			File.WriteAllText(Path.Combine(_ChapterPath, "Levels.txt"), Json.Serialize(new Dictionary<string, object> { { "levels", levels } }, true));
			File.WriteAllText(Path.Combine(_ChapterPath, "MenuLevel.txt"), Json.Serialize(new Dictionary<string, object> { { "background", _Fond }, { "foreground", _Foreground }, { "nodes", nodes } }, true));
		}
	}
}
