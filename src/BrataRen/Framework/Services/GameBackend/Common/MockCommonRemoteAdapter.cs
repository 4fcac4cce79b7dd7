namespace BrataRen.Framework.Services.GameBackend.Common {
    public partial class MockCommonRemoteAdapter : ICommonRemoteAdapter {
    }
}
