/*
 * Converts a list of KagParam objects, built from a tag's parameters, into the key-to-value
 * dictionary that tag handler methods take.
 */
using System.Collections.Generic;
using PeltaNia;
using BelsaVan.Objects;

namespace BelsaVan.Evaluating{
	public class KagTags
	{
		//名前付きパラメータ
		public static Dictionary<string, string> ArgConvert(List<IObject> arglist){
			Dictionary<string, string> param = new Dictionary<string, string>();
			foreach(IObject obj in arglist) {
				KagParam prm = obj as KagParam;
				param.Add(prm.Key, prm.Value);
			}
			return param;
		}
	}
}
