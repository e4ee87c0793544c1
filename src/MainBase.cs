/*
 * Holds the scene references that a main scene component needs: the 3D and UI cameras, the HUD,
 * the common, my-page and map layer sets, the fade canvas and the UI base. Each layer set and the
 * UI base is a protected serialized field, assigned in the inspector and exposed through a
 * read-write property.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    public class MainBase : MonoBehaviour
    {
		/// <summary>
		/// Groups the fields below under an "Object" heading in the inspector.
		/// </summary>
		[Header("Object")]

		public Camera m_3DCamera;
		public Camera m_UICamera;
        public HUDManager m_hudManager;
        public RectTransform m_HUDTransform;

		/// <summary>
		/// SerializeField lets the inspector assign this protected field, and the property below
		/// gives read-write access from other classes.
		/// </summary>
		[SerializeField]
		protected LayerSet m_commonLayerSet;
		public LayerSet commonLayerSet
		{
			get{ return m_commonLayerSet; }
			set{ m_commonLayerSet = value; }
		}

		[SerializeField]
		protected LayerSet m_myPageLayerSet;
		public LayerSet myPageLayerSet
		{
			get { return m_myPageLayerSet; }
			set { m_myPageLayerSet = value; }
		}

		[SerializeField]
		protected LayerSet m_MapLayerSet;
		public LayerSet mapLayerSet
		{
			get { return m_MapLayerSet; }
			set { m_MapLayerSet = value; }
		}

        public Canvas m_fadeSetCanvas;

        [SerializeField]
		protected UIControlBase m_UIBase;
        public UIControlBase UIBase
		{
			get{ return m_UIBase; }
			set{ m_UIBase = value; }
		}
    }
}
