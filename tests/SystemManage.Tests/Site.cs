using System;
using System.IO;

/// <summary>SystemManage's part of the site helper (tests/Shared/Site.cs): the checkout's folder.</summary>
public static partial class Site
{
    public static string Root
    {
        get
        {
            DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(d.FullName, "web/ReadMe.txt"))) d = d.Parent;
            return d.FullName;
        }
    }
}

/// <summary>SystemManage's part of the test rows: the seeded administrator and nodes under the root.</summary>
public static partial class Db
{
    public const string AdminUser = "33333333-3333-3333-3333-333333333333";
    public const string AdminRole = "22222222-2222-2222-2222-222222222222";

    /// <summary>A node of type 0 under the system-management root.</summary>
    public static string Node(string name)
    {
        string id = Guid.NewGuid().ToString();
        Exec("insert into Z_NodeTree (NodeID, ParentID, FullName, Name, IsRegisted, NodeType, IsGBNode, IsDYNode, islocal) values (@p0, @p1, @p2, @p2, 1, 0, 1, 1, 1)", id, Root, name);
        return id;
    }

    public static void DropNode(string id)
    {
        Exec("delete from S_NODE_CONSTANT_R where NODEID = @p0", id);
        Exec("delete from S_SCHEME_NODE_R where NODEID = @p0", id);
        Exec("delete from Z_Node_ZENVEREX_R where NodeID = @p0", id);
        Exec("delete from Z_NodeTree where NodeID = @p0", id);
    }
}
