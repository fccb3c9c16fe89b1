/*
 * Subclass of EncoderException whose constructors pass a message, and optionally one argument, to
 * the base.
 */
namespace LectionEncoder2
{
	public class EncodingException : EncoderException
	{
		public EncodingException (string Message) : base (Message)
		{
		}

		public EncodingException (string Message, object arg0) : base (Message, arg0)
		{
		}
	}
}
