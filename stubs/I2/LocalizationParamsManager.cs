// Stand-in for I2 Localization's LocalizationParamsManager component (I2.Loc): named values that replace {[NAME]} in the Localize beside it.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public class LocalizationParamsManager : MonoBehaviour, ILocalizationParamsManager
	{
		readonly Dictionary<string, string> _params = new Dictionary<string, string>();

		public string GetParameterValue(string Param) => _params.TryGetValue(Param, out string value) ? value : null;

		public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
		{
			_params[ParamName] = ParamValue;
			if (localize) GetComponent<Localize>()?.OnLocalize(true);
		}

		internal static string ApplyParameters(string text, ILocalizationParamsManager manager)
		{
			int start = text.IndexOf("{[");
			while (start >= 0)
			{
				int end = text.IndexOf("]}", start);
				if (end < 0) break;
				string value = manager.GetParameterValue(text.Substring(start + 2, end - start - 2));
				if (value != null) text = text.Substring(0, start) + value + text.Substring(end + 2);
				start = text.IndexOf("{[", start + (value?.Length ?? 2));
			}
			return text;
		}
	}
}
