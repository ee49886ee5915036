// Stand-in for I2 Localization's Localize component (I2.Loc): writes its term's translation, with prefix, suffix and parameters, into the Text or TextMesh beside it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	public class Localize : MonoBehaviour
	{
		internal static readonly HashSet<Localize> Active = new HashSet<Localize>();
		public string mTerm = "";
		public string TermPrefix = "";
		public string TermSuffix = "";

		public string Term
		{
			get { return mTerm; }
			set { SetTerm(value); }
		}

		public void SetTerm(string primary)
		{
			if (!string.IsNullOrEmpty(primary)) mTerm = primary;
			OnLocalize(true);
		}

		public void OnLocalize(bool Force = false)
		{
			if (string.IsNullOrEmpty(mTerm)) return;
			string text = LocalizationManager.GetTermTranslation(mTerm);
			foreach (ILocalizationParamsManager manager in GetComponents<LocalizationParamsManager>())
			{
				text = LocalizationParamsManager.ApplyParameters(text, manager);
			}
			text = TermPrefix + text + TermSuffix;
			// Only a UI Text, or else a TextMesh, receives the text, where I2's Localize also
			// drives other targets such as TextMeshPro and images.
			Text uiText = GetComponent<Text>();
			if (uiText != null)
			{
				uiText.text = text;
				return;
			}
			TextMesh textMesh = GetComponent<TextMesh>();
			if (textMesh != null) textMesh.text = text;
		}

		void OnEnable()
		{
			Active.Add(this);
			OnLocalize();
		}

		void OnDisable()
		{
			Active.Remove(this);
		}
	}
}
