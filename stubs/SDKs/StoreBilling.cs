// Stand-in for the app stores' billing (Google Play, Amazon, App Store): nothing is bought here; every purchase request is recorded and answered "not paid", unless a test said so.
using System.Collections.Generic;
using UnityEngine;

public static class StoreBilling
{
	/// <summary>The store's answer to a purchase request.</summary>
	public delegate void Answer(int pack, bool paid);

	static readonly List<int> paidNext = new List<int>(); // packs a test has paid for ahead of the request

	/// <summary>Asks the store for a pack; the answer comes at once: "not paid", unless a test paid for it (PayNext).</summary>
	public static void Purchase(int pack, Answer answer)
	{
		bool paid = paidNext.Remove(pack);
		Debug.Log("StoreBilling: pack " + pack + (paid ? " paid" : " not paid"));
		if (answer != null) answer(pack, paid);
	}

	/// <summary>Test-only: the next purchase request for this pack is answered "paid".</summary>
	public static void PayNext(int pack)
	{
		paidNext.Add(pack);
	}
}
