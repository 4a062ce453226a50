using System.Collections.Generic;
using System.Linq;
using FMOD;
using FMODUnity;
using UnityEngine;

namespace SelvoRo.Audio {
    [System.Serializable]
    public class AudioParameter : RentetorScriptableObject {
        [SerializeField] private string _name;

        public string Name => _name;
        #region Public
        /// <summary>
        /// The labels of FMOD's global parameter named _name, or null when FMOD has no such parameter.
        /// </summary>
        public IEnumerable<string> Labels() {
	        var system = RuntimeManager.StudioSystem;
	        if (system.getParameterDescriptionByName(_name, out _) != RESULT.OK)
		        return null;

	        var labels = new List<string>();
	        for (var i = 0; system.getParameterLabelByName(_name, i, out var label) == RESULT.OK; i++)
		        labels.Add(label);
	        return labels;
        }

        /// <summary>
        /// The value FMOD gives the label: its index among the parameter's labels (-1 for an unknown
        /// label, 0 when FMOD has no such parameter).
        /// </summary>
        public float GetValue(string label) {
	        return Labels()?.ToList().IndexOf(label) ?? 0;
        }
        #endregion
    }
}
