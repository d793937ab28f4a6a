/*
 * Entity for one user-to-role link. The constructor gives each new instance a fresh random
 * USER_ROLE_ID, which the setter can overwrite.
 */
using System;

namespace SolraDex.User.Data
{
	public class BAP_USER_ROLE
	{
		private Guid uSER_ROLE_ID;
		private Guid user_ID;
		private Guid role_ID;

		public BAP_USER_ROLE()
		{
            USER_ROLE_ID =System.Guid.NewGuid();
		}
		public Guid USER_ROLE_ID
		{
			get
			{
				return uSER_ROLE_ID; 
			} 
			set 
			{ 
				uSER_ROLE_ID = value;
			} 
		}
		public Guid User_ID
		{
			get
			{
				return user_ID; 
			} 
			set 
			{ 
				user_ID = value;
			} 
		}
		public Guid Role_ID
		{
			get
			{
				return role_ID; 
			} 
			set 
			{ 
				role_ID = value;
			} 
		}
	}
}
