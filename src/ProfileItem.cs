/*
 * Turns an XML profile element and its index into a list entry whose Description reads
 * "name-description", with a leading "*" when the index is the selected ProfileIndex.
 */
using System.Xml;


namespace LectionEncoder2
{
	//==========================================================================
	// Профиль кодирования
	//==========================================================================
	//
	public struct ProfileItem
	{
		//======================================================================
		// Private
		//======================================================================
		//
		private int index;
		private string description;
		//======================================================================
		// Public
		//======================================================================
		//
		public int Index
		{
			get
			{
				return this.index;
			}
		}
		public string Description
		{
			get
			{
				return this.description;
			}
		}
		//======================================================================
		// Constructor 
		//======================================================================
		//
		public ProfileItem(int Index, XmlElement Profile)
		{
			this.index = Index;
			// The mark is fixed at construction. Example: name "A" and description "B" give "*A-B"
			// at the selected index and "A-B" otherwise. A missing attribute makes the indexer
			// return null, and reading Value then throws.
			if (Index == Root.ApplicationSettings.ProfileIndex)
			{
				this.description = string.Format(
					"*{0}-{1}",
					Profile.Attributes["name"].Value,
					Profile.Attributes["description"].Value);
			}
			else
			{
				this.description = string.Format(
					"{0}-{1}",
					Profile.Attributes["name"].Value,
					Profile.Attributes["description"].Value);
			}
		}
	}
}
