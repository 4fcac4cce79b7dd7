/*
 * Abstract base that holds a request's sender, recipient and key; subclasses set all three once
 * through the protected constructor.
 */
using UnityEngine;


namespace BrataRen.MergeDragons {

	public abstract class GGBaseRequestModel {

		public GGUserModel From;

		public GGUserModel To;

		public string RequestKey;

		protected GGBaseRequestModel( GGUserModel i_from, GGUserModel i_to, string i_requestKey ) {

			From = i_from;

			To = i_to;

			RequestKey = i_requestKey;
		}
	}
}
