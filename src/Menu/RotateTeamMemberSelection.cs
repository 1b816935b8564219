using UnityEngine;

namespace Menu{
	public class RotateTeamMemberSelection : MonoBehaviour {
		//Hace rotar en el menu el avatar seleccionado cuando se hace click
		void Update () {
			if (!Input.GetMouseButton(0))
				return;
			RaycastHit hit = new RaycastHit();
			if(!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
				return;
			Vector3 target;
			target = Input.mousePosition;
			target.z = Camera.main.WorldToScreenPoint(transform.position).z;
			target = Camera.main.ScreenToWorldPoint (target);
			target -= transform.position;
			// Rotates only around Y while the left button is held over a collider. The step scales
			// with frame time.
			transform.Rotate(new Vector3(0,target.y,0) * Time.deltaTime * 20);
		}
	}
}
