using AdventureCore;
using System;
using UnityEngine;

namespace AdventureCore {
	[Serializable]
	public class PackageRig {
		
		public string name;
	}

	/// <summary>
	/// Holds a named list of packages, reachable through the static instance.
	/// </summary>
	public class DebugRigger : MonoBehaviour {
		public static DebugRigger instance;

		[SerializeField]
		private PackageRig[] _packages;
        public PackageRig[] packages { get { return _packages; } }

		/// <summary>
		/// Whichever rigger wakes last becomes the static instance.
		/// </summary>
		public void Awake() {
			instance = this;
		}
		
		/// <summary>
		/// Enables the package at the given index if it is below the package count.
		/// </summary>
		/// <param name="index">The index of the package within this debug rigger.</param>
		public void TryEnablePackage(int index) {
			if(index < _packages.Length) {
				EnablePackage(index);
			}
		}

		/// <summary>
		/// Enables every package whose name matches.
		/// </summary>
		/// <param name="name">Name of the package to enable.</param>
		public void TryEnablePackage(string name) {
			// Every package with a matching name is enabled, including duplicates. The comparison
			// is ordinal and case-sensitive.
			for(int i = 0; i < _packages.Length; i++) {
				if(name == _packages[i].name) {
					EnablePackage(i);
				}
			}
		}

		/// <summary>
		/// Hook for enabling a package; currently does nothing.
		/// </summary>
		/// <param name="index">The index of the package within this debug rigger. Bounds checked beforehand.</param>
		public void EnablePackage(int index) {
		}
	}
}
