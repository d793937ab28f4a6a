/*
 * Holds process-wide settings read from Config.xml, plus live counters, shared through the single
 * static Instance. ConstantConfig.LoadConfig fills the public properties by name, so a property is
 * only loaded when a node with exactly its name sits under the root. IsCanAutoGen compares the
 * online count with MaxNumber to decide whether auto-generation may start. NodeInOperating lists
 * the operations currently holding a node.
 */
using System;
using System.Collections.Generic;

namespace SolraDex.Stat.Web
{
    public class StatWebConstant
    {
        //Config.xml配置属性的变量
        int maxNumber;//自动生成数据帐线上采集最大户数

        string templateZIPPath;//模板压缩包目录
        string templateZIPIISPath;//模板压缩包存放的IIS虚拟目录，用于下载使用

        string templateTLJCPath;//统联监测的模板目录，用于初始化使用
        string templateTLJCIISPath;//统联监测的模板目录

        /// <summary>
        /// 当前线上暂存户数,用于监测自动生成帐数据的户数
        /// </summary>
        int onLineNumber = 0;


        /// <summary>
        /// 每个方法定义一个节点的操作说明，如采集、校核、初次提交、计算节点等，用于跟踪监测方法资源的定位
        /// 代表在当前一个节点正在执行的其中一个操作
        /// 对当前节点而言，任何提交、校核、发回操作，都是独占的，
        /// 如果没有取得资源，则提示操作失败
        /// 注意对帐户节点，初次提交走分布式方案
        /// </summary>
        List<String> nodeInOperating = new List<string>();

        /// <summary>
        /// The constructor is private, so only code inside this class can create an object.
        /// GetInstance is an instance method and hands back that same static Instance.
        /// </summary>
        StatWebConstant()
        { }
        public StatWebConstant GetInstance()
        {
            return Instance;
        }

        public static StatWebConstant Instance = new StatWebConstant();

        /// <summary>
        /// 能否自动生成，按照并发线上操作用户数
        /// </summary>
        public bool IsCanAutoGen
        {
            get
            {
                // A MaxNumber of 0 means no limit. Otherwise, for example, MaxNumber 5 allows
                // generation while OnlineNumber is 4 and refuses it at 5.
                return (this.maxNumber == 0 || this.onLineNumber < this.MaxNumber);
            }
        }
        /// <summary>
        /// 当前线上用户数
        /// </summary>
        public int OnlineNumber
        {
            get { return onLineNumber; }
            set { onLineNumber = value; }
        }
        /// <summary>
        /// 最大在线用户数
        /// </summary>
        public int MaxNumber
        {
            get { return maxNumber; }
            set { maxNumber = value; }
        }

        /// <summary>
        /// 模板zip包路径
        /// </summary>
        public string TemplateZIPPath
        {
            get { return templateZIPPath; }
            set { templateZIPPath = value; }
        }

        public string TemplateZIPIISPath
        {
            get { return templateZIPIISPath; }
            set { templateZIPIISPath = value; }
        }

        public string TemplateTLJCPath
        {
            get { return templateTLJCPath; }
            set { templateTLJCPath = value; }
        }

        public string TemplateTLJCIISPath
        {
            get { return templateTLJCIISPath; }
            set { templateTLJCIISPath = value; }
        }
        /// <summary>
        /// 节点正在操作节点
        /// </summary>
        public List<String> NodeInOperating
        {
            get { return nodeInOperating; }
            set { nodeInOperating = value; }
        }
    }
}
