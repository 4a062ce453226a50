using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

namespace SelvoRo.Audio {
    [System.Serializable]
    public class AudioParameter : RentetorScriptableObject {
        [SerializeField] private string _name;

        public string Name => _name;
        #region Public
        /// <summary>
        /// Labels always returns null, so callers must check for null before enumerating.
        /// </summary>
        public IEnumerable<string> Labels() {
	        return null;
        }

        /// <summary>
        /// Always yields 0 whatever the label.
        /// </summary>
        public float GetValue(string label) {
	        return 0;
        }
        #endregion
    }
}
