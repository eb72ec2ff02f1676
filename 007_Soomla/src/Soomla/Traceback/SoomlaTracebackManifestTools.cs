/*
 * Declares a class with no members or behaviour.
 */
using System.Xml.XPath;
using UnityEngine.Soomla.Traceback;

namespace Soomla.Traceback {
	public class SoomlaTracebackManifestTools {
	}
}
