/*
 * Stores two local placements per object, one for stereo mode and one for single-camera mode, and
 * applies one of them when the mode changes. SwitchAll is called from OVRSwitcher and moves every
 * adapter in the scene at once. SaveCurrent writes the object's current transform into the slot
 * for whichever mode was applied last. Because of ExecuteInEditMode, the same saving and switching
 * also works in the editor.
 */
using UnityEngine;
using Unity.Components.Logs;

namespace Unity.Components.Transforms
{	
    /// <summary>
    /// Переключение положение объекта для обычного режима и для OVR
    /// </summary>
    [ExecuteInEditMode]
    public class TransformsAdapter : MonoBehaviour
	{
        /// <summary>
        /// Режим: true - OVR, false - PC
        /// </summary>
        [HideInInspector]
		public bool IsOVR = true;

        /// <summary>
        /// Данные для OVR
        /// </summary>
        public TransformParams OVR = new TransformParams();

        /// <summary>
        /// Данные для ПК
        /// </summary>
        public TransformParams PC = new TransformParams();

        /// <summary>
        /// Включить для ПК трансформации
        /// </summary>
		public void ToPC()
		{
			Apply (PC);
			IsOVR = false;
		}

        /// <summary>
        /// Включить для OVR трансформации
        /// </summary>
        public void ToOVR()
		{
			Apply (OVR);
			IsOVR = true;
		}

        /// <summary>
        /// Сохранить текущие трансформации
        /// </summary>
		public void SaveCurrent()
		{
			// The current placement goes to the slot for the mode that is shown now. The other
			// slot is left unchanged.
			if (IsOVR) {
				Save (transform, OVR);
			} else {
                Save (transform, PC);
			}
		}

        /// <summary>
        /// Переключение
        /// </summary>
        /// <param name="ovr"></param>
        public void Switch(bool ovr)
        {
            if(ovr)
            {
                ToOVR();
            }
            else
            {
                ToPC();
            }
        }

        /// <summary>
        /// Сохраняет переменные трансформации
        /// </summary>
        /// <param name="t"></param>
        /// <param name="p"></param>
		public void Save(Transform t, TransformParams p)
		{
			// Vector3 and Quaternion are value types, so the stored slot keeps a copy of these
			// values and later transform changes do not affect it.
			p.Position = t.localPosition; 
			p.Rotation = t.localRotation; 
			p.Scale = t.localScale; 
		}

        /// <summary>
        /// Применяет переменные трансформации
        /// </summary>
        /// <param name="p"></param>
		private void Apply(TransformParams p)
		{
			// Applies all three values together. A slot that has never been saved still holds
			// default values, which means zero scale.
			transform.localPosition = p.Position;
			transform.localRotation = p.Rotation;
			transform.localScale = p.Scale;
		}

        /// <summary>
        /// Применить ко всем объектам, заданную трансформацию
        /// </summary>
        /// <param name="toOvr"></param>
        public static void SwitchAll(bool toOvr)
        {
            // FindObjectsOfType returns only active objects, so adapters on inactive objects keep
            // their previous placement.
            var objects = FindObjectsOfType<TransformsAdapter>();
            foreach (var o in objects)
            {
                o.Switch(toOvr);
            }
        }

        /// <summary>
        /// Параметры трансформации
        /// </summary>
        [System.Serializable]
        public class TransformParams
        {
            public Vector3 Position;
            public Quaternion Rotation;
            public Vector3 Scale;
        }
	}
}
