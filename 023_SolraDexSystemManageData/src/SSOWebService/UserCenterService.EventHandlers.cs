// The completion delegates of the event data Reference.cs declares; the other delegates and event
// data of the generated UserCenterService proxy are 040's (SolraDex.User.Data.SSOWebService,
// imported in the csproj).
namespace SolraDex.SystemManage.Data.SSOWebService {
    public delegate void GetBAP_GroupsChildTableCompletedEventHandler(object sender, GetBAP_GroupsChildTableCompletedEventArgs e);
    public delegate void GetBAP_GroupsChildTableAddLocationIDCompletedEventHandler(object sender, GetBAP_GroupsChildTableAddLocationIDCompletedEventArgs e);
    public delegate void GetBAP_GROUPSCompletedEventHandler(object sender, GetBAP_GROUPSCompletedEventArgs e);
    public delegate void GetBAP_USERCompletedEventHandler(object sender, GetBAP_USERCompletedEventArgs e);
    public delegate void GetParOrChildNodesCompletedEventHandler(object sender, GetParOrChildNodesCompletedEventArgs e);
    public delegate void getAllUsersByNodeIdCompletedEventHandler(object sender, getAllUsersByNodeIdCompletedEventArgs e);
    public delegate void GetUserSCompletedEventHandler(object sender, GetUserSCompletedEventArgs e);
    public delegate void GetSSOAllNodeNameCompletedEventHandler(object sender, GetSSOAllNodeNameCompletedEventArgs e);
    public delegate void GetSSOAllNodeIDCompletedEventHandler(object sender, GetSSOAllNodeIDCompletedEventArgs e);
    public delegate void GetSSONodeCompletedEventHandler(object sender, GetSSONodeCompletedEventArgs e);
}
