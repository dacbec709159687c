/*
 * Checks how JSONObject reads server replies: numbers sent as numbers, strings or booleans,
 * escaped strings, nulls and missing keys, lists stored as strings, and a body that isn't JSON.
 */
using System.Linq;
using Xunit;

public class JsonTests
{
	[Fact]
	public void ServerNumbersReadTheSameAsNumbersOrAsStringsAndNestedListsParseAgain()
	{
		JSONObject auth = new JSONObject("{\"error\" : \"1\", \"causa\" : \"Auth error\"}");
		Assert.Equal(1, auth.getI("error"));
		Assert.Equal("Auth error", auth.getS("causa"));

		// q_usuario_1 holds a list as a JSON string and ques2 holds a real array; both are read
		// back by parsing their text again.
		JSONObject j = new JSONObject("{\"error\":1,\"id\":\"-1\",\"p1\":\"19.99\",\"p2\":24.5,\"finalizado\":1,\"correcta\":true,\"q_usuario_1\":\"[1,3]\",\"ques2\":[2,5],\"img\":\"http:\\/\\/h\\/caf\\u00e9.jpg\",\"notId\":null}");
		Assert.Equal(1, j.getI("error"));
		Assert.Equal(-1, j.getI("id"));
		Assert.Equal(19.99f, j.getF("p1"));
		Assert.Equal(24.5f, j.getF("p2"));
		Assert.Equal("1", j.getS("finalizado"));
		Assert.Equal(1, j.getI("correcta"));
		Assert.Equal(new[] { 1, 3 }, new JSONObject(j.GetField("q_usuario_1").str).list.Select(q => q.getI()));
		Assert.Equal(new[] { 2, 5 }, new JSONObject(j.getS("ques2")).list.Select(q => q.getI()));
		Assert.Equal("http://h/café.jpg", j.getS("img"));
		// A JSON null and an absent key both give a null string, and an absent key reads as 0
		// through getI.
		Assert.Null(j.getS("notId"));
		Assert.Null(j.getS("absent"));
		Assert.Equal(0, j.getI("absent"));

		// An HTML error page leaves list null, and fields then read as 0 instead of throwing.
		JSONObject broken = new JSONObject("<html>502 Bad Gateway</html>");
		Assert.Null(broken.list);
		Assert.Equal(0, broken.getI("error"));
	}
}
