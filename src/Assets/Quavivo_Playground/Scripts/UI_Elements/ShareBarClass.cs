using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static lib.utils.Common;
using Zenfish;

namespace Zenfish.MiniGame
{
	public class ShareBarClass : MonoBehaviour
	{

		public ShareBarClass ()
		{
		}

		// Use this for initialization
		void Start ()
		{
		}
		
		// Update is called once per frame
		void Update ()
		{
		}
	}
}
