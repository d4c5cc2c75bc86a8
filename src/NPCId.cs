/*
 * Empty StaticDataObj subtype whose instances carry only the inherited GUID.
 */
using UnityEngine;

namespace AdventureCore {
	public class NPCId : StaticDataObj {}
}
