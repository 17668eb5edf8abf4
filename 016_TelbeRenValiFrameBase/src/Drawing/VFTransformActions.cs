/*
 * Pairs a rotation and a mirror choice for Transform, with value equality over both fields.
 */
using System;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	public class VFTransformActions
	{
		/// <summary>
		/// Shared default instance that neither rotates nor mirrors.
		/// </summary>
		public static readonly VFTransformActions Empty = new VFTransformActions();

		public VFRotateAction Rotation;

		public VFMirrorAction Mirroring;

		public VFTransformActions()
		{
			Rotation = VFRotateAction.DontRotate;
			Mirroring = VFMirrorAction.DontMirror;
		}

		public VFTransformActions(VFRotateAction rotation, VFMirrorAction mirroring)
		{
			Rotation = rotation;
			Mirroring = mirroring;
		}

		public static bool operator ==(VFTransformActions ta1, VFTransformActions ta2)
		{
			// The fields are read directly, so a null operand throws NullReferenceException.
			return ta1.Rotation == ta2.Rotation && ta1.Mirroring == ta2.Mirroring;
		}

		public static bool operator !=(VFTransformActions ta1, VFTransformActions ta2)
		{
			if (ta1.Rotation == ta2.Rotation)
			{
				return ta1.Mirroring != ta2.Mirroring;
			}
			return true;
		}

		public override bool Equals(object obj)
		{
			if (obj is VFTransformActions)
			{
				return this == obj as VFTransformActions;
			}
			// Any other type falls back to reference equality.
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			// Built from the same fields that == compares, so equal values hash alike; for
			// example, values 1 and 2 give 6.
			return (int)Rotation * 4 + (int)Mirroring;
		}
	}
}
