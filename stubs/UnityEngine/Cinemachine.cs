// Stand-in for Cinemachine: the virtual cameras, brain and target group keep the values the game gives them.
using UnityEngine;

namespace Cinemachine {

	public struct LensSettings {
		public float FieldOfView;
	}

	public class CinemachineVirtualCamera : MonoBehaviour {
		public Transform m_LookAt;
		public int m_Priority = 10;
		public LensSettings m_Lens = new LensSettings { FieldOfView = 40f };
		/// <summary>
		/// This stub looks on the same object, while real Cinemachine searches the camera's hidden
		/// pipeline child.
		/// </summary>
		public T GetCinemachineComponent<T> () where T : Component { return GetComponent<T>(); }
	}

	public class CinemachineBasicMultiChannelPerlin : MonoBehaviour {
		public float m_AmplitudeGain, m_FrequencyGain;
	}

	public struct CinemachineBlendDefinition {
		public enum Style { Cut, EaseInOut }
		public Style m_Style;
		public float m_Time;
		public CinemachineBlendDefinition (Style style, float time) { m_Style = style; m_Time = time; }
	}

	public class CinemachineBrain : MonoBehaviour {
		public CinemachineBlendDefinition m_DefaultBlend;
	}

	public class CinemachineTargetGroup : MonoBehaviour {
		public struct Target {
			public Transform target;
			public float radius, weight;
		}
		public Target[] m_Targets = new Target[0];
	}
}
