/*
 * Declares the OCR progress event, whose handler gets a progress value and a ref Cancel flag it
 * may set.
 */
using System;
using System.Runtime.InteropServices;

namespace LectionEncoder2.MODI
{
	[ComVisible (false)]
	[TypeLibType (TypeLibTypeFlags.FHidden)]
	public interface IDocumentEvents_Event
	{
		event IDocumentEvents_OnOCRProgressEventHandler OnOCRProgress;
	}

	public delegate void IDocumentEvents_OnOCRProgressEventHandler (int Progress, ref bool Cancel);
}
