/*
 * Models one node in a tree of query template types, with an id, name, value, level, sort index,
 * parent id and status. HasChildren, Children, Function and havefunction hold no stored data. Each
 * read of them creates a new DAO and queries the database by this node's CodeID. HasChildren and
 * Children look for child type rows, while Function and havefunction look for display templates in
 * the group. Parent and BAP_QUERY_TEMPLATEs are plain references that callers set.
 */
using System;
using System.Data;
using System.Collections;
namespace SolraDex.Dyxxgl.Data
{
///<summary>
///BAP_CT_QUERY_TEMPLATE_TYPE的实体类
///</summary>
public class BAP_CT_QUERY_TEMPLATE_TYPE
{
  /// <summary>
  /// A new instance gets a fresh Guid as its key, so it can be saved without assigning one; a value
  /// set later replaces it.
  /// </summary>
  private System.Guid codeID = System.Guid.NewGuid();
  private string codeName = "";
  private string description = "";
  private string codeValue = "";	
  private int level;
  private int pIndex;
  private System.Guid parentID;	
  private int pUB_STATUS;	
  private IList childs = new ArrayList();
  public BAP_CT_QUERY_TEMPLATE_TYPE(){}

  public System.Guid CodeID{get{ return this.codeID;} set{this.codeID = value;}}

  public string CodeName{get{ return this.codeName;} set{this.codeName = value;}}

  public string Description{get{ return this.description;} set{this.description = value;}}

  public int Level{get{ return this.level;} set{this.level = value;}}

  public string CodeValue{get{ return this.codeValue;} set{this.codeValue = value;}}

  public int PIndex{get{ return this.pIndex;} set{this.pIndex = value;}}

  public System.Guid ParentID{get{ return this.parentID;} set{this.parentID = value;}}

  public int PUB_STATUS{get{ return this.pUB_STATUS;} set{this.pUB_STATUS = value;}}

 public bool HasChildren
 {
    get
    {
       // Both a null result and an empty list give false, so a node counts as having children only
       // when at least one row has ParentID equal to this CodeID.
       IList childgroup = new BAP_CT_QUERY_TEMPLATE_TYPEDAO().GetBAP_CT_QUERY_TEMPLATE_TYPE_PARENT(this.CodeID.ToString());
       if(childgroup!=null)
       {
         if(childgroup.Count>0)
         {
            return true;
         }
         else
           return false;
       }
       else
         return false;
    }	
 }
 private string templateID_String;
 public string TemplateID_String{get{ return this.templateID_String;} set{this.templateID_String= value;}}
 public IList Children
 {
    get
    {
       // Each read runs the query again and returns a new list, not a stored collection.
       return new BAP_CT_QUERY_TEMPLATE_TYPEDAO().GetBAP_CT_QUERY_TEMPLATE_TYPE_PARENT(this.CodeID.ToString());
    }	
 }
 private IList function;
 public IList Function
 {
    get
    {
        // Each display-template row in this group becomes one DyTree, with templateid,
        // templatename, displaytemplateid and groupid copied as strings; no rows give an empty
        // list.
        DataTable temptable = new BAP_QUERY_DISPLAY_TEMPLATEDAO().GetPageBAP_QUERY_DISPLAY_TEMPLATETable_by_GroupId(this.CodeID.ToString());
       DyTree dytree = new DyTree();
       IList dytreeList=new ArrayList();
      for(int i=0;i<temptable.Rows.Count;i++)
      {
        dytree = new DyTree();
        dytree.ID=temptable.Rows[i]["templateid"].ToString();
        dytree.Name=temptable.Rows[i]["templatename"].ToString();
        dytree.Values=temptable.Rows[i]["displaytemplateid"].ToString();
        dytree.Groupid=temptable.Rows[i]["groupid"].ToString();
        dytreeList.Add(dytree);
      }
        return dytreeList;
    }	
 }
 public bool havefunction
 {
    get
    {
      // Runs the same group query as Function but only checks whether any row came back.
      DataTable temptable = new BAP_QUERY_DISPLAY_TEMPLATEDAO().GetPageBAP_QUERY_DISPLAY_TEMPLATETable_by_GroupId(this.CodeID.ToString());
      if(temptable.Rows.Count>0)
      {
        return true;
      }
      else
       return false;
    }	
 }
 private IList bAP_QUERY_TEMPLATEs;
 public IList BAP_QUERY_TEMPLATEs{get{ return this.bAP_QUERY_TEMPLATEs;} set{this.bAP_QUERY_TEMPLATEs = value;}}

 private BAP_CT_QUERY_TEMPLATE_TYPE parent;
 public BAP_CT_QUERY_TEMPLATE_TYPE Parent{get{ return this.parent;} set{this.parent= value;}}
}
}
