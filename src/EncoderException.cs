using System;


namespace LectionEncoder2
{
	//==========================================================================
	// Исключение
	//==========================================================================
	//
	public class EncoderException : Exception
	{
		//======================================================================
		// Конструктор 2005.11.08.01
		//======================================================================
		//
		public EncoderException(String Message)
			: base(Message)
		{
		}
		//======================================================================
		// Конструктор 2005.11.08.02
		//======================================================================
		//
		public EncoderException(String MessageFormat, Object arg0)
			: this(String.Format(MessageFormat, new Object[] { arg0 }))
		{
		}
		//======================================================================
		// Конструктор 2005.11.08.03
		//======================================================================
		//
		public EncoderException(String MessageFormat, Object arg0, Object arg1)
			: this(String.Format(MessageFormat, new Object[] { arg0, arg1 }))
		{
		}
		//======================================================================
		// Конструктор 2005.11.08.04
		//======================================================================
		//
		public EncoderException(String MessageFormat, Object arg0, Object arg1, Object arg2)
			: this(String.Format(MessageFormat, new Object[] { arg0, arg1, arg2 }))
		{
		}
		//======================================================================
		// Конструктор 2005.11.08.05
		//======================================================================
		//
		public EncoderException(String MessageFormat, params Object[] args)
			: this(String.Format(MessageFormat, args))
		{
		}
	}
}
