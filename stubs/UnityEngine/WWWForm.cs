// Stand-in for UnityEngine.WWWForm: fields posted url-encoded, as Unity does for a form without files.
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public WWWForm()
		{
		}

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}
}
