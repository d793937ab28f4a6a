/*
 * Exposes the current operator's rights and context as static string members by forwarding every
 * call to a GBUserRight obtained through the private _UserRight property. That property builds a
 * new UserRightBJ on every access and stores it in ur. As a result, no call through this class
 * shares state with an earlier one, and each call sees whatever that fresh instance reports.
 * GBUserRightHelperAction lists these members by reflection, so adding, renaming or removing a
 * public static member changes what that page shows.
 */
using System.Data.SqlClient;
namespace SolraDex.SystemRight.GBXXGL
{
    public static class UserRight
    {
       

        /// <summary>
        /// Overwritten by each _UserRight access; the members always call through the property
        /// rather than reading this field.
        /// </summary>
        private static GBUserRight ur = null;
        private static GBUserRight _UserRight
        {
            get
            {
                // A new instance per access means two calls in the same request, such as Area and
                // then GetNodeId, each construct their own UserRightBJ.
                ur = new UserRightBJ();                
                return ur;
            }
        }
        /// <summary>
        ///登录者所属机构编码（地地区划）
        /// </summary>
        public  static string Area
        {
            get
            {
                // GBUserRightHelperAction reads this on every request and stores it as Area in the
                // form context.
                return _UserRight.Area;
            }
        }

        /// <summary>
        /// Returns the same member as Area, but from a separately constructed instance.
        /// </summary>
        public static string Area2
        {
            get
            {
                

                return _UserRight.Area;
            }
        }


        /// <summary>
        /// 获取节点ID
        /// </summary>
        public static string GetNodeId()
        {


            // GBUserRightHelperAction passes this result to its node-constant query when the
            // requested member is Scheme.
            return _UserRight.GetNodeId();
        }
        /// <summary>
        /// 获取用户编码
        /// </summary>
        public static string GetUserId()
        {


            return _UserRight.GetUserId();
        }

        /// <summary>
        /// 获取操作者业务ID
        /// </summary>
        /// <returns>操作者业务ID</returns>
        public static string GetSysID()
        {


            return _UserRight.GetSysID();
        }

        //机构是否有工商内容
        public static string GetNodeHaveJb01()
        {



            return _UserRight.GetNodeHaveJb01();
        }
        //机构是否有个体内容
        public static string GetNodeHaveJb03()
        {

            return _UserRight.GetNodeHaveJb03();
        }
        //机构类型
        public static string GetNodeNodetype()
        {

            return _UserRight.GetNodeNodetype();
        }

        /// <summary>
        /// 获取操作人信息集有操作权限的信息集，以分号分隔
        /// </summary>
        public static string GetInfsetRight()
        {
            // Like the other getters here, the string is returned exactly as the underlying
            // instance produces it; splitting on semicolons is left to callers.
            return _UserRight.GetInfsetRight();
        }
        /// <summary>
        /// 获取操作人对字段类说ID有操作权限的字段类说ID，以分号分隔
        /// </summary>
        public static string GetFieldSysIDRight()
        {
            return _UserRight.GetFieldSysIDRight();

        }
        /// <summary>
        /// 获取操作人可以操作的字段，以分号分隔
        /// </summary>
        public static string GetFieldsRight()
        {


            return _UserRight.GetFieldsRight();
        }
        /// <summary>
        /// 获取操作人的信息处理责任模板
        /// </summary>
        public static string GetTemplateRight()
        {


            return _UserRight.GetTemplateRight();
        }
        /// <summary>
        /// 获取登记注册责任模版
        /// </summary>
        public static string GetDisplayTemplateRight()
        {


            return _UserRight.GetDisplayTemplateRight();
        }
        /// <summary>
        /// 获取功能权限，以分号分隔
        /// </summary>
        public static string GetFunRight()
        {


            return _UserRight.GetFunRight();
        }
        /// <summary>
        ///  获取查询自然人类型模板
        /// </summary>
        public static string GetPersonRight_All()
        {


            return _UserRight.GetPersonRight_All();
        }
        /// <summary>
        /// 获取业务权限_GB20100720新增，以分号间隔业务只能查管辖范围内的IC卡户籍地[IC卡户籍地为空的按经办人机构查询]
        /// </summary>
        public static string GetPersonRight()
        {

            return _UserRight.GetPersonRight();
        }
        /// <summary>
        /// 获取业务权限_GB20100720新增，以分号间隔业务只能查管辖范围内的工商机构[IC卡户籍地为空的按经办人机构查询]
        /// </summary>
        public static string GetUnitRight()
        {

            return _UserRight.GetUnitRight();
        }
        /// <summary>
        /// 获取单位类别获权限，以分号隔开,为空则表示没有权限。
        /// </summary>
        public static string GetJB01Right()
        {


            return _UserRight.GetJB01Right();
        }
        /// <summary>
        /// 获取操作权限，以分号隔开,查单户时只用到了第一项，为空则表示没有权限
        /// </summary>
        public static string GetJB01Dmcod()
        {

            return _UserRight.GetJB01Dmcod();
        }


        /// <summary>
        /// 单位类别1内容的操作权限，以分号隔开,为空则表示没有权限
        /// </summary>
        public static string GetJB02Right()
        {

            return _UserRight.GetJB02Right();
        }
        /// <summary>
        /// 自然人的操作权限，以分号隔开,为空则表示没有权限
        /// </summary>
        public static string GetJB03Right()
        {


            return _UserRight.GetJB03Right();
        }
        /// <summary>
        /// 自然人具有权限的户口类型。以分号隔开，只用到了第一项
        /// </summary>
        public static string GetInputTempRight()
        {

            return _UserRight.GetInputTempRight();
        }
        //根据传入的A00获取登记模板权限
        public static string GetInputTempRight(string A00)
        {


            // This overload forwards the given A00 value unchanged. The parameterless overload is
            // a separate call on the instance, not this one with a default value.
            return _UserRight.GetInputTempRight(A00);
        }

        /// <summary>
        /// 获取模板类型权限，以分号分隔
        /// </summary>
        public static string GetTemplateTypeRight()
        {


            return _UserRight.GetTemplateTypeRight();
        }
        /// <summary>
        /// 获取所有子站点，并且转换为SQL中IN的格式为('1','2','3','4','5')
        /// </summary>
        /// <param name="nodeid">节点编码</param>
        /// <param name="isIncludeParent">是否包括第一级节点</param>
        public static string GetNodeChildren(string nodeid, bool isIncludeParent)
        {


            // Because this needs a node id and a flag, the reflection page does not invoke it and
            // shows only its name.
            return _UserRight.GetNodeChildren(nodeid, isIncludeParent);
        }
        /// <summary>
        /// 加密字符串
        /// </summary>
        public static string encryptString(string str)
        {


            // This also takes an argument, so the reflection page shows an empty result for it
            // rather than invoking it.
            return _UserRight.encryptString(str);
        }
    }
}
