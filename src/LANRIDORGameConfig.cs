/*
 * Loads name/value string rows from a cloud sheet on Start and serves them by name through the
 * static Get.
 */
using System;
using System.Linq;
using UnityEngine;
using LANRIDOR.ProjectWT;

public class LANRIDORGameConfig: LANRIDOR.Singleton<LANRIDORGameConfig> {
	//данные из облачного документа
	public string cloudDocumentID;

	[Serializable]
	public class ConfigVars {
		public string name;
		public string value;
	}

	private ConfigVars[] cfg = new ConfigVars[]{};
	
	void Start() {			
		cfg = LANRIDORCloud.ReadSheet<ConfigVars>(LANRIDORGameConfig._instance.cloudDocumentID, "stringVars");
	}

	//получение данных из облака по имени
	public static string Get(string key) {
		// Before the load, this returns an empty string; after it, an absent key yields null.
		if (LANRIDORGameConfig.Instance.cfg.Length < 1)
			return string.Empty;
				
		return LANRIDORGameConfig.Instance.cfg.Where(x => x.name == key)
						.Select(x => x.value).FirstOrDefault();
	}
}
