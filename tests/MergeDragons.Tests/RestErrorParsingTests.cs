using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Http;
using Xunit;

namespace MergeDragons.Tests
{
    // The REST adapters' error reading (GGRESTUtils) and the framework's error-coded exceptions (GGExceptionHelper).
    public class RestErrorParsingTests
    {
        [Fact]
        public void ErrorPayloadIsReadAndAnUnreadableOneBecomesTheGenericError()
        {
            Assert.Null(GGRESTUtils.ParseErrorResponse("{\"status\":\"ok\"}", HttpError.NO_ERROR, null));

            GGRESTErrorResponse parsed = GGRESTUtils.ParseErrorResponse("", HttpError.HTTP_ERROR, "{\"status\":\"error\",\"errorCode\":904,\"errorMessage\":\"INVALID_JSON\"}");
            Assert.Equal(904, parsed.ErrorCode);
            Assert.Equal("INVALID_JSON", parsed.ErrorMessage);

            GGRESTErrorResponse garbled = GGRESTUtils.ParseErrorResponse("Bad Gateway", HttpError.HTTP_ERROR, "<html>");
            Assert.Equal(10000, garbled.ErrorCode);
            Assert.Equal("Bad Gateway", garbled.ErrorMessage);

            GGRESTErrorResponse empty = GGRESTUtils.ParseErrorResponse(null, HttpError.TIMEOUT, null);
            Assert.Equal("Cannot parse error response", empty.ErrorMessage);
        }

        [Fact]
        public void GGAppRefusesAConfigWithoutAppIdWithItsErrorCode()
        {
            var config = new GGAppConfig(null, null, null, null, null, null);

            GGException e = Assert.Throws<GGException>(() => GGApp.Init(config));

            Assert.Equal(10001, e.ErrorCode);
            Assert.Equal("[10001] GGApp configuration is not valid. [source:BrataRen.Framework.Core.App.GGApp]", e.Message);
        }

        [Fact]
        public void ErrorMessagesFillTheirArgumentsAndNameUnknownCodes()
        {
            Assert.Equal("[10004] Service ZID was created without one of its mandatory callbacks. [source:System.String]",
                GGExceptionHelper.CreateErrorMessage(10004, typeof(string), new[] { "ZID" }));
            Assert.Equal("[123] [message_not_defined]", GGExceptionHelper.CreateErrorMessage(123, typeof(string)));
            Assert.Equal("[7] lost a b", GGExceptionHelper.CreateException(7, "lost {0} {1}", new[] { "a", "b" }).Message);
            Assert.Equal("[7]  [message_not_defined] [args:a, b]", GGExceptionHelper.CreateErrorMessage(7, (string)null, new[] { "a", "b" }));
        }
    }
}
