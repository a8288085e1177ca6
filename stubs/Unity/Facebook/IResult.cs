// Stand-in for the Facebook SDK for Unity's result interfaces (Facebook.Unity.IResult and kin, not the real SDK).
using System.Collections.Generic;

namespace Facebook.Unity {
	public interface IResult {
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult {
	}

	public interface IGraphResult : IResult {
	}

	public interface IShareResult : IResult {
	}
}
