/*
 * Serves one page's requests for a unit given by the B00 parameter. It picks the work from the
 * type parameter and hands results to the view through form.Ctx, then forwards to the mapping
 * named by the final event type. Two tables are kept: B09 holds posts with a count and an integer
 * ID used for ordering, and B09_PeiZhi holds configuration rows whose text columns carry SQL that
 * is later run with EXEC. Saving a configuration picks one of six SQL templates by how many posts
 * were posted and by their flags, fills its $ tokens, and runs it together with the delete of the
 * row being edited. Computing a configuration reads its row back, runs its stored SQL into
 * temporary tables and splits the person text into one row per person.
 */
#region 引用
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Cache;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using Newtonsoft.Json;
using System.Web.Configuration;

using Aspose.Cells;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Cache;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.GBXXGL.Data;
using System.Drawing.Imaging;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Aspose.Words.Tables;
using Aspose.Words;
using Aspose.Words.Drawing;
using Aspose.Words.Reporting;
using Aspose.Words.Fields;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
#endregion



namespace SolraDex.GBXXGL.Web
{
    /// <summary>
    /// Each request enters through Execute. The helpers below build SQL by concatenation and run it
    /// with DataSource, so each string value placed between single quotes goes through
    /// EscapeSqlValue first.
    /// </summary>
    public class configPositionsMainAction : SolraDex.ezWeb.Controller.Action
    {
        #region ActionForward  -  Execute()
        /// <summary>
        /// Maps each ZB08 dmcod to its dmcpt. It is reloaded from the database at the start of
        /// every Execute call, and GetPositionConfigrationContent looks codes up in it, so that
        /// method depends on Execute having filled it first.
        /// </summary>
        Dictionary<string, string> dicBasepositions;
        //2017-03-08 简化职位配置,显示可办理职位设置
        public class Info_CfgContents
        {
            /// <summary>
            /// One post as posted in the json of save_configrationcontent. Cpt is trimmed, and for
            /// two or three posts the values are joined with 、 into the $Dmcpt token, so A and B
            /// give A、B.
            /// </summary>
            public string Cpt { get; set; }
            /// <summary>
            /// Cod is trimmed and goes into $dmcod1 to $dmcod3 by list position. The first item's
            /// Cod also fills $Dmcod for every template.
            /// </summary>
            public string Cod { get; set; }
            /// <summary>
            /// A non-empty Danwei on a single post selects strSQLSJAndOther and is put in front of
            /// the post name. It is trimmed without a null check, so it must be present in the json
            /// for single-post saves.
            /// </summary>
            public string Danwei { get; set; }
            /// <summary>
            /// Compared as text: only a value that lowers and trims to true counts. It matters only
            /// when Danwei is empty and IsZGGB is not true, and then it selects strSQLSJ.
            /// </summary>
            public string IsSLD { get; set; }
            /// <summary>
            /// Tested before IsSLD, so when both are true the strSQLZGGB template is used.
            /// </summary>
            public string IsZGGB { get; set; }
        }
        /// <summary>
        /// Returns the forward named by strEventType after the switch. Several branches overwrite
        /// that name: save_AuditedPositions, delete_AuditedPositions and del_configration render
        /// with the data forward, and save_configrationcontent renders with
        /// get_configrationcontentmain.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Missing parameters become empty strings here, so the later Trim, ToLower and Replace
            // calls on these values do not meet null.
            string B00 = request["B00"] ?? "";
            // The type value is both the switch key and, unless a branch replaces it, the name of
            // the forward returned at the end.
            string strEventType = request["type"] ?? "";
            // Only moveup and movedown read tablename, and they compare it after lowering it, so
            // B09 and b09 select the same table.
            string strTableName = request["tablename"] ?? "";
            string strRecordID = request["recordid"] ?? "";
            // Cod and Count are read only by save_AuditedPositions and are stored into B09 as
            // posted.
            string strJobCod = request["Cod"] ?? "";
            string strJobCount = request["Count"] ?? "";

            // Template for a configuration of three posts. Placeholders are filled by plain string
            // Replace, which is case-sensitive. $b00, $NEWID, $porder, $Dmcpt and $dmcod1..3 are replaced
            // before execution. $B00, $count名 and $renyuan stay as literal text inside the stored
            // strings and are only resolved later by Calculat_PersontionPersons. Because of this,
            // "$b00" and "$B00" must keep their different cases. This template starts by deleting
            // any B09_PeiZhi row of the unit with the new record id before it inserts. Inside the stored condition
            // strings, quotes are doubled twice. The outer doubling makes them literals here. The
            // REPLACE(@dmcodN,'''','''''') doubling keeps them intact when the stored text is
            // later run with EXEC.
            string strSql = @"
                DECLARE @b00 UNIQUEIDENTIFIER
                SET @b00='$b00'	
                DELETE FROM dbo.B09_PeiZhi WHERE B00=@b00 AND recordid='$NEWID' 
                declare @porder int  
                declare @newID UNIQUEIDENTIFIER 
                declare @Dmcod nvarchar(100)
                declare @Dmcpt nvarchar(200)
                declare @DWbuchong nvarchar(200)
                declare @dmcod1 nvarchar(100)
                declare @dmcod2 nvarchar(100)
                declare @dmcod3 nvarchar(100)
                ----------------------------------1.现有人员 
                 
                -----党组副书记、总编辑、副社长    
                ---select * from zb08 where dmcpt='党组副书记' T15B  
                ---select * from zb08 where dmcpt='总编辑' 153Q
                ---select * from zb08 where dmcpt='副社长' 414B
                set @porder=$porder
                set @newID='$NEWID' 
                set @Dmcpt='$Dmcpt'
                set @dmcod1='$dmcod1'	
                set @dmcod2='$dmcod2'	
                set @dmcod3='$dmcod3'	
                IF NOT EXISTS(SELECT * FROM dbo.B09_PeiZhi WHERE recordid=@newID)
                INSERT INTO dbo.B09_PeiZhi
                        ( recordid ,  B00 ,  ZhiWu_PeiZhi_info ,  ZhiWu_PeiZhi_condition ,  RenYuan_PeiZhi_info ,  RenYuan_PeiZhi_condition ,
                          B09_Dmcod , functiontype ,   classtype , Template , Style , 
                          RenYuan_ChangeLineBefore , RenYuan_ChangeLineAfter,  ZhiWu_ChangeLineBefore , ZhiWu_ChangeLineAfter ,  P_Order
                        )
                VALUES  ( @newID , @B00 , @Dmcpt+'$count名' ,'
					DECLARE @count int; 
							SELECT @count= COUNT(DISTINCT a01.a00)  FROM a01 
							INNER JOIN A02 ON dbo.A01.A00 = dbo.A02.A00 AND A02.A0255=1 
							INNER JOIN dbo.A01_Function ON A01_Function.A00 = A01.A00
							INNER JOIN dbo.A02_Function ON A02_Function.A00 = A01.A00 AND  A02_Function.A0201B=''$B00''
							INNER JOIN ( SELECT  DISTINCT  A02_Function.RecordID AS col1
								 FROM   A02_Function
								 WHERE  ( A02_Function.A0201B = ''$B00'' )
							   ) cdttable ON A02_Function.RecordID = cdttable.col1
							INNER JOIN a01_jb03_r ON dbo.A01.A00 = dbo.A01_JB03_R.A00
							left join BJ120 on BJXA0230=bj120.Dmcod 
							inner join ( 
							select A02.A00 
							from A02 
								left join A01 on A01.A00 = A02.A00
							where A02.a00 in  (
										SELECT A.A00
										FROM A02 A
											INNER JOIN ( SELECT * FROM A02 WHERE (A0215B = '''+REPLACE(@dmcod1,'''','''''')+''' ) AND A0255 = 1 ) B ON A.A00 = B.A00
											left join A01 C on a.A00 = c.A00 
											left join A02_Function D on A.A00 = D.A00
										WHERE A.A0215B = '''+REPLACE(@dmcod2,'''','''''')+'''	and D.A0201B = ''$B00'' 
										)  
								and A02.A0215B = '''+REPLACE(@dmcod3,'''','''''')+'''
							) temp on temp.A00=a01.A00							  
							WHERE 1=1   and a01_jb03_r.Dmcod in (''01'',''03'',''57'') 
							AND A02.A0201B=''$B00'' AND bjxa0109=''1'' and ISNULL(BJXA0201C,'''')=''''  AND A0221 IN (''0121'',''0122'')  
 							INSERT INTO #tempB09_PeiZhi_Count VALUES(@count)
						' , '$renyuan' ,'
						DECLARE @renyuan NVARCHAR(2000);SET @renyuan=''''; 
							SELECT @renyuan=@renyuan+A0101+''（''+SUBSTRING(A01_A0107,3,5)+
								case when ISNULL(BJXA0230,'''')<>'''' then ''，''+case  BJXA0230 when ''10'' 
								then ''兼'' when ''11'' then''军转'' else  dmcpt end else '''' end +''）''+''<br>''  FROM(SELECT DISTINCT A0101,A01_A0107,
							BJXA0230,DmCpt,A02_Order FROM  A01
							INNER JOIN A02 ON dbo.A01.A00 = dbo.A02.A00 AND A02.A0255=1 
							INNER JOIN dbo.A01_Function ON A01_Function.A00 = A01.A00
							INNER JOIN dbo.A02_Function ON A02_Function.A00 = A01.A00 AND  A02_Function.A0201B=''$B00''
							INNER JOIN ( SELECT  DISTINCT  A02_Function.RecordID AS col1
								 FROM   A02_Function
								 WHERE  ( A02_Function.A0201B = ''$B00'' )
							   ) cdttable ON A02_Function.RecordID = cdttable.col1
							INNER JOIN a01_jb03_r ON dbo.A01.A00 = dbo.A01_JB03_R.A00
							left join BJ120 on BJXA0230=bj120.Dmcod 
							inner join (select distinct A.A00 from A02 A 
							inner join (
							select A02.A00 
							from A02 
								left join A01 on A01.A00 = A02.A00
							where A02.a00 in  (
										SELECT A.A00
										FROM A02 A
											INNER JOIN ( SELECT * FROM A02 WHERE (A0215B = '''+REPLACE(@dmcod1,'''','''''')+''' ) AND A0255 = 1 ) B ON A.A00 = B.A00
											left join A01 C on a.A00 = c.A00 
											left join A02_Function D on A.A00 = D.A00
										WHERE A.A0215B = '''+REPLACE(@dmcod2,'''','''''')+'''	and D.A0201B = ''$B00'' 
										)  
								and A02.A0215B = '''+REPLACE(@dmcod3,'''','''''')+''') temp on temp.A00=a01.A00						  
							WHERE 1=1   and a01_jb03_r.Dmcod in (''01'',''03'',''57'') 
							AND A02.A0201B=''$B00'' AND bjxa0109=''1'' and ISNULL(BJXA0201C,'''')=''''  AND A0221 IN (''0121'',''0122'') )T 
						    ORDER BY A02_Order
							   INSERT INTO #tempB09_PeiZhi_RenYuan VALUES(@renyuan)
							' , '' ,'BZFXB', 'XYRY' ,'SJDW' , 'bold' , '' ,'' ,'<br>','<br>', @porder )
						 ";

            #region 中管干部SQL

            // Single-post template used when IsZGGB is true. It stores an empty B09_Dmcod, so
            // Calculat_PersontionPersons runs the stored conditions with EXEC. The person
            // condition assigns @renyuan instead of appending to it, so it ends up holding one
            // name. It also contains the text 中管干部, which GetPositionConfigrationContent looks for
            // to mark that flag. Unlike the three-post template it has no leading DELETE, and only
            // the IF NOT EXISTS on the new id keeps it from inserting a second row with that id.
            string strSQLZGGB = @"--示例单位
            DECLARE @b00 UNIQUEIDENTIFIER
            SET @b00='$b00'	--05CBB03E-4015-4A34-B85D-63E59D7B309A 
            declare @porder int  
            declare @newID UNIQUEIDENTIFIER 
            declare @Dmcod nvarchar(100)
            declare @Dmcpt nvarchar(200)
            declare @DWbuchong nvarchar(200)
            declare @Dmcod1 nvarchar(50)
            declare @Dmcod2 nvarchar(50)

            --select * from zb08 where dmcpt like '%党委书记%'


            set @porder=$porder
            set @newID='$NEWID' 
            set @Dmcpt='$Dmcpt'--院长
            set @Dmcod='$Dmcod'--417A	
            IF NOT EXISTS(SELECT * FROM dbo.B09_PeiZhi WHERE recordid=@newID)
            INSERT INTO dbo.B09_PeiZhi
                    ( recordid ,  B00 ,  ZhiWu_PeiZhi_info ,  ZhiWu_PeiZhi_condition ,  RenYuan_PeiZhi_info ,  RenYuan_PeiZhi_condition ,
                      B09_Dmcod , functiontype ,   classtype , Template , Style , 
                      RenYuan_ChangeLineBefore , RenYuan_ChangeLineAfter,  ZhiWu_ChangeLineBefore , ZhiWu_ChangeLineAfter ,  P_Order
                    )
            VALUES  ( @newID , @b00 , @Dmcpt +'$count名','DECLARE @count int;   
                     SELECT @count= COUNT(DISTINCT a01.a00) FROM a01           INNER JOIN A02 ON dbo.A01.A00 = dbo.A02.A00 AND A02.A0255=1          INNER JOIN dbo.A01_Function ON A01_Function.A00 = A01.A00         INNER JOIN dbo.A02_Function ON A02_Function.A00 = A01.A00         INNER JOIN ( SELECT  DISTINCT          A02_Function.RecordID AS col1           FROM   A02_Function           WHERE  ( A02_Function.A0201B = ''$B00'' )            ) cdttable ON A02_Function.RecordID = cdttable.col1         INNER JOIN a01_jb03_r ON dbo.A01.A00 = dbo.A01_JB03_R.A00          WHERE 1=1  AND a01_jb03_r.Dmcod in (''01'',''02'',''57'')          AND A02.A0201B=''$B00'' AND bjxa0109=''1''          AND ISNULL(BJXA0201C,'' '')='' '' and A0215B='''+REPLACE(@Dmcod,'''','''''')+'''
                     INSERT INTO #tempB09_PeiZhi_Count VALUES(@count)' , '$renyuan' ,' DECLARE @renyuan NVARCHAR(2000);SET @renyuan='''';         
                       SELECT  @renyuan=replace(A0101,''　'','''') +''（''+SUBSTRING(A01_A0107,3,5)+''，中管干部）'' FROM          a01           INNER JOIN A02 ON dbo.A01.A00 = dbo.A02.A00 AND A02.A0255=1          INNER JOIN dbo.A01_Function ON A01_Function.A00 = A01.A00         INNER JOIN dbo.A02_Function ON A02_Function.A00 = A01.A00         INNER JOIN ( SELECT  DISTINCT          A02_Function.RecordID AS col1           FROM   A02_Function           WHERE  ( A02_Function.A0201B = ''$B00'' )            ) cdttable ON A02_Function.RecordID = cdttable.col1         INNER JOIN a01_jb03_r ON dbo.A01.A00 = dbo.A01_JB03_R.A00          WHERE 1=1  AND a01_jb03_r.Dmcod =''02'' AND A02.A0201B=''$B00'' AND bjxa0109=''1''          AND ISNULL(BJXA0201C,'' '')='' '' and A0215B='''+REPLACE(@Dmcod,'''','''''')+'''         order by A02_Order    
           
                            INSERT INTO #tempB09_PeiZhi_Renyuan VALUES(@renyuan )

            ' , '' ,'BZFXB', 'XYRY' ,'SJDW' , 'bold' , '' ,'<br>' ,'<br>','<br>', @porder )
			            ";

            #endregion

            #region 书记局长

            // Single-post template for a post with a Danwei value. Both stored conditions compare
            // BJXA0201C with the quote-doubled $DWbuchong text, and that comparison is what
            // GetPositionConfigrationContent later finds with its regex to refill cdanwei. Persons
            // are appended to @renyuan, each followed by <br>, so Get_SplitedPersons can split
            // them again.
            string strSQLSJAndOther = @"--单位ID 00000000-0000-0000-0000-58C88B904160

            DECLARE @b00 UNIQUEIDENTIFIER
            SET @b00='$b00'	--E1CB4DC6-2A59-410F-99AA-FEEDF3E5F65A 
            declare @porder int  
            declare @newID UNIQUEIDENTIFIER 
            declare @Dmcod nvarchar(100)
            declare @Dmcpt nvarchar(200)
            declare @DWbuchong nvarchar(200)
            declare @dmcod1 nvarchar(100)
            declare @dmcod2 nvarchar(100)
            ------------------------------
            ----------------------------------1.现有人员 

            --示例机构局长 select * from zb08 where dmcpt='局长' 216A
            set @porder=$porder
            set @newID='$NEWID' 
            set @Dmcpt='$Dmcpt' --示例机构局长
            set @DWbuchong='$DWbuchong'--示例机构
            set @Dmcod='$Dmcod'	--216A
            IF NOT EXISTS(SELECT * FROM dbo.B09_PeiZhi WHERE recordid=@newID)
            INSERT INTO dbo.B09_PeiZhi
                    ( recordid ,  B00 ,  ZhiWu_PeiZhi_info ,  ZhiWu_PeiZhi_condition ,  RenYuan_PeiZhi_info ,  RenYuan_PeiZhi_condition ,
                      B09_Dmcod , functiontype ,   classtype , Template , Style , 
                      RenYuan_ChangeLineBefore , RenYuan_ChangeLineAfter,  ZhiWu_ChangeLineBefore , ZhiWu_ChangeLineAfter ,  P_Order
                    )
            VALUES  ( @newID , @B00 , @Dmcpt+'$count名' ,'
							            DECLARE @count INT;
							            SELECT  @count=count(distinct a01.a00) FROM a01 
							            INNER JOIN A02 ON dbo.A01.A00 = dbo.A02.A00 AND A02.A0255=1 
							            INNER JOIN dbo.A01_Function ON A01_Function.A00 = A01.A00
							            INNER JOIN dbo.A02_Function ON A02_Function.A00 = A01.A00
							            INNER JOIN ( SELECT  DISTINCT
								            A02_Function.RecordID AS col1
								             FROM   A02_Function
								             WHERE  ( A02_Function.A0201B = ''$B00'' )
							               ) cdttable ON A02_Function.RecordID = cdttable.col1
							            INNER JOIN a01_jb03_r ON dbo.A01.A00 = dbo.A01_JB03_R.A00 
							            WHERE 1=1  AND a01_jb03_r.Dmcod in (''01'',''02'',''57'') 
							            AND A02.A0201B=''$B00'' AND bjxa0109=''1'' 
							            AND A05_A0501B_Dmcod IN (''0121'',''0122'') 
							            AND BJXA0201C='''+REPLACE(@DWbuchong,'''','''''')+''' AND ISNULL(A0215B,'''')='''+REPLACE(@Dmcod,'''','''''')+'''
							 
							             INSERT INTO #tempB09_PeiZhi_Count VALUES(@count)
							            ' , '$renyuan' ,'
							            DECLARE @renyuan NVARCHAR(2000);SET @renyuan='''';  
							            SELECT  @renyuan=@renyuan+A0101+''（''+SUBSTRING(A01_A0107,3,5)+
							            case when ISNULL(BJXA0230,'''')<>'''' then ''，''+case  BJXA0230 when ''10''
								            then ''兼'' when ''11'' then''军转'' else  dmcpt end else '''' end +''）''+''<br>'' FROM a01 
							            INNER JOIN A02 ON dbo.A01.A00 = dbo.A02.A00 AND A02.A0255=1 
							            INNER JOIN dbo.A01_Function ON A01_Function.A00 = A01.A00
							            INNER JOIN dbo.A02_Function ON A02_Function.A00 = A01.A00 
							            left join BJ120 on BJXA0230=bj120.Dmcod  
							            INNER JOIN ( SELECT  DISTINCT
								            A02_Function.RecordID AS col1
								             FROM   A02_Function
								             WHERE  ( A02_Function.A0201B = ''$B00'' )
							               ) cdttable ON A02_Function.RecordID = cdttable.col1
							            INNER JOIN a01_jb03_r ON dbo.A01.A00 = dbo.A01_JB03_R.A00 
							            WHERE 1=1  AND a01_jb03_r.Dmcod in (''01'',''02'',''57'') 
							            AND A02.A0201B=''$B00'' AND bjxa0109=''1'' 
							            AND A05_A0501B_Dmcod IN (''0121'',''0122'') 
							            AND BJXA0201C='''+REPLACE(@DWbuchong,'''','''''')+''' AND ISNULL(A0215B,'''')='''+REPLACE(@Dmcod,'''','''''')+'''
							             ORDER BY A02_Function.A02_Order
							             INSERT INTO #tempB09_PeiZhi_RenYuan VALUES(@renyuan)' , '' ,'BZFXB',
			            'XYRY' ,'SJDW' , 'bold' , '' ,'' ,'<br>','<br>', @porder )
			

            ";

            #endregion

            #region 书记
            // Single-post template used when IsSLD is true. The stored name has no $count名 and the
            // count condition is an empty string, so running it puts nothing into
            // #tempB09_PeiZhi_Count. Calculat_PersontionPersons instead recognises the exact
            // RenYuan_PeiZhi_info text stored here and inserts a row without a count, falling back
            // to 无. The 由市领导 part of that text is also how GetPositionConfigrationContent sets
            // cisSLD.
            string strSQLSJ = @"--单位ID 00000000-0000-0000-0000-58C88B904160

            DECLARE @b00 UNIQUEIDENTIFIER
            SET @b00='$b00'	--00000000-0000-0000-0000-58C88B904160 
            declare @porder int  
            declare @newID UNIQUEIDENTIFIER 
            declare @Dmcod nvarchar(100)
            declare @Dmcpt nvarchar(200)
            declare @DWbuchong nvarchar(200)
            declare @dmcod1 nvarchar(100)
            declare @dmcod2 nvarchar(100)

            set @porder=$porder
            set @newID='$NEWID'
            set @Dmcpt='$Dmcpt' --部长
            set @Dmcod='$Dmcod'	--211A
            ----------------------------------1.现有人员  
            IF NOT EXISTS(SELECT * FROM dbo.B09_PeiZhi WHERE recordid=@newID)
            INSERT INTO dbo.B09_PeiZhi
                    ( recordid ,  B00 ,  ZhiWu_PeiZhi_info ,  ZhiWu_PeiZhi_condition ,  RenYuan_PeiZhi_info ,  RenYuan_PeiZhi_condition ,
                      B09_Dmcod , functiontype ,   classtype , Template , Style , 
                      RenYuan_ChangeLineBefore , RenYuan_ChangeLineAfter,  ZhiWu_ChangeLineBefore , ZhiWu_ChangeLineAfter ,  P_Order
                    )
            VALUES  ( @newID , @b00 , @Dmcpt ,'' , '<b>由市领导$renyuan同志兼任</b>' ,'
							            DECLARE @renyuan NVARCHAR(2000);SET @renyuan='''';  
							            SELECT  @renyuan=replace(A0101,''　'','''')  FROM
							             a01  
							            INNER JOIN A02 ON dbo.A01.A00 = dbo.A02.A00 AND A02.A0255=1 
							            INNER JOIN dbo.A01_Function ON A01_Function.A00 = A01.A00
							            INNER JOIN dbo.A02_Function ON A02_Function.A00 = A01.A00
							            INNER JOIN ( SELECT  DISTINCT
								            A02_Function.RecordID AS col1
								             FROM   A02_Function
								             WHERE  ( A02_Function.A0201B = ''$B00'' )
							               ) cdttable ON A02_Function.RecordID = cdttable.col1
							            INNER JOIN a01_jb03_r ON dbo.A01.A00 = dbo.A01_JB03_R.A00 
							            WHERE 1=1  AND a01_jb03_r.Dmcod in (''01'',''02'',''57'') 
							            AND A02.A0201B=''$B00'' AND bjxa0109=''1'' 
							            AND ISNULL(BJXA0201C,'' '')='' '' and A0215B='''+REPLACE(@Dmcod,'''','''''')+'''
							            order by A02_Order
							            INSERT INTO #tempB09_PeiZhi_Renyuan VALUES(@renyuan )

            ' , '' ,'BZFXB', 'XYRY' ,'SJDW' , 'bold' , '' ,'<br>' ,'<br>','', @porder )";
            #endregion

            #region 巡视员
            // Single-post template used when the post name is not part of any combined
            // configuration of the unit. Both conditions are empty and B09_Dmcod holds the post
            // code. Calculat_PersontionPersons therefore takes its direct query on A0215B instead
            // of EXEC. GetPositionConfigrationContent, finding no condition text, rebuilds the
            // post from the stored name and B09_dmcod.
            string strSQLXSY = @"--单位ID 00000000-0000-0000-0000-58C88B904160

            DECLARE @b00 UNIQUEIDENTIFIER
            SET @b00='$b00'	--00000000-0000-0000-0000-58C88B904160 
            declare @porder int  
            declare @newID UNIQUEIDENTIFIER 
            declare @Dmcod nvarchar(100)
            declare @Dmcpt nvarchar(200)
            declare @DWbuchong nvarchar(200)
            declare @dmcod1 nvarchar(100)
            declare @dmcod2 nvarchar(100)
            ----------------------------------1.现有人员 
			
            -----副巡视员 select * from zb08 where dmcpt='副巡视员' 010B  
            set @porder=$porder
            set @newID='$NEWID' 
            set @Dmcpt='$Dmcpt'--副巡视员
            set @Dmcod='$Dmcod'	--010B
            IF NOT EXISTS(SELECT * FROM dbo.B09_PeiZhi WHERE recordid=@newID)
            INSERT INTO dbo.B09_PeiZhi
                    ( recordid ,  B00 ,  ZhiWu_PeiZhi_info ,  ZhiWu_PeiZhi_condition ,  RenYuan_PeiZhi_info ,  RenYuan_PeiZhi_condition ,
                      B09_Dmcod , functiontype ,   classtype , Template , Style , 
                      RenYuan_ChangeLineBefore , RenYuan_ChangeLineAfter,  ZhiWu_ChangeLineBefore , ZhiWu_ChangeLineAfter ,  P_Order
                    )
            VALUES  ( @newID , @B00 , @Dmcpt+'$count名' ,'' , '$renyuan' ,'' , @Dmcod ,'BZFXB',
			            'XYRY' ,'SJDW' , 'bold' , '' ,'' ,'<br>','<br>', @porder )			
			
			

            ";
            #endregion

            #region 其他领导副职
            // Single-post template used when the post name already appears inside a combined
            // configuration of the unit. Both conditions join each person's A0215B values from A02
            // rows of the unit with A0255=1 into one comma list, using STUFF and FOR XML PATH.
            // They keep only persons whose whole list equals the single code. A person whose list
            // is P1 is kept for code P1, while one whose list is P1,P2 is not counted here.
            string strSQLBaseLeader = @"--单位ID 00000000-0000-0000-0000-58C88B904160 
            DECLARE @b00 UNIQUEIDENTIFIER
            SET @b00='$b00'	--00000000-0000-0000-0000-58C88B904160 
            declare @porder int  
            declare @newID UNIQUEIDENTIFIER 
            declare @Dmcod nvarchar(100)
            declare @Dmcpt nvarchar(200)
            declare @DWbuchong nvarchar(200)
            declare @dmcod1 nvarchar(100)
            declare @dmcod2 nvarchar(100)
            ----------------------------------1.现有人员  
            --（职务已经包括在其他组合职务中）		
            -----副局长 select * from zb08 where dmcpt='副局长' 216B  
            set @porder=$porder		--4
            set @newID='$NEWID' 
            set @Dmcpt='$Dmcpt'--副局长
            set @Dmcod='$Dmcod'--216B
            IF NOT EXISTS(SELECT * FROM dbo.B09_PeiZhi WHERE recordid=@newID)
            INSERT INTO dbo.B09_PeiZhi
                    ( recordid ,  B00 ,  ZhiWu_PeiZhi_info ,  ZhiWu_PeiZhi_condition ,  RenYuan_PeiZhi_info ,  RenYuan_PeiZhi_condition ,
                      B09_Dmcod , functiontype ,   classtype , Template , Style , 
                      RenYuan_ChangeLineBefore , RenYuan_ChangeLineAfter,  ZhiWu_ChangeLineBefore , ZhiWu_ChangeLineAfter ,  P_Order
                    )
            VALUES  ( @newID , @B00 , @Dmcpt+'$count名' ,'DECLARE @count int; 
						            SELECT @count= COUNT(DISTINCT a00) FROM	(SELECT a.A00, stuff((select '',''+A0215B
						                FROM   A02 b WHERE b.A0255=1  and b.A0201B=''$B00''
							            and a.A00=b.A00 for xml path('''')),1,1,'''') as A0215B
							            FROM (SELECT DISTINCT A01.A00  FROM
							             a01 
							            INNER JOIN A02 ON dbo.A01.A00 = dbo.A02.A00 AND A02.A0255=1 
							            INNER JOIN dbo.A01_Function ON A01_Function.A00 = A01.A00
							            INNER JOIN dbo.A02_Function ON A02_Function.A00 = A01.A00
							            INNER JOIN a01_jb03_r ON dbo.A01.A00 = dbo.A01_JB03_R.A00 
							            INNER JOIN ( SELECT  DISTINCT  A02_Function.RecordID AS col1
								             FROM   A02_Function
								             WHERE  ( A02_Function.A0201B = ''$B00'' )
							               ) cdttable ON A02_Function.RecordID = cdttable.col1
							            WHERE 1=1  AND a01_jb03_r.Dmcod in (''01'',''03'',''57'') 
							            AND A02.A0201B=''$B00'' AND bjxa0109=''1'' 
							            AND A05_A0501B_Dmcod IN (''0121'',''0122'')
							            )  AS a group by a.A00 ) t WHERE t.A0215B='''+REPLACE(@Dmcod,'''','''''')+''' 
							            INSERT INTO #tempB09_PeiZhi_Count VALUES(@count)' , '$renyuan' ,'
					 
							            DECLARE @renyuan NVARCHAR(2000);SET @renyuan='''';
                 	            SELECT  @renyuan=@renyuan+  t.a0101  FROM (select a0101+''（''+SUBSTRING(A01_A0107,3,5)+
							            case when ISNULL(BJXA0230,'''')<>'''' then ''，''+case  BJXA0230 when ''10''
								            then ''兼'' when ''11'' then''军转'' else  dmcpt end else '''' end +''）''+''<br>'' AS a0101,A02_Order,
                 	                     STUFF((select '',''+A0215B  FROM  A02 b where b.A0255=1 and b.A0201B=''$B00''
                 	                     and a.A00=b.A00 for xml path('''')),1,1,'''') as A0215B
                 	                     FROM (SELECT DISTINCT A01.A00,A0101,A01_A0107,A02_Function.A02_Order,BJXA0230,DmCpt FROM a01
                 	                     INNER JOIN A02 ON dbo.A01.A00 = dbo.A02.A00 AND A02.A0255=1
                 	                     INNER JOIN dbo.A01_Function ON A01_Function.A00 = A01.A00
                 	                     INNER JOIN dbo.A02_Function ON A02_Function.A00 = A01.A00
                 	                     left join BJ120 on BJXA0230=bj120.Dmcod 
                 	                     INNER JOIN ( SELECT  DISTINCT A02_Function.RecordID AS col1 FROM  A02_Function WHERE
                 	                       ( A02_Function.A0201B = ''$B00'' ) ) cdttable ON A02_Function.RecordID = cdttable.col1
                 			            INNER JOIN a01_jb03_r ON dbo.A01.A00 = dbo.A01_JB03_R.A00  WHERE 1=1  AND a01_jb03_r.Dmcod in (''01'',''03'',''57'')
                 				            AND A02.A0201B=''$B00'' AND bjxa0109=''1'' 
                 				            AND A05_A0501B_Dmcod IN (''0121'',''0122'') )  as a group by a.A00,a.A0101,a.A01_A0107,  A02_Order,BJXA0230,dmcpt)  t 
                 				            WHERE t.A0215B='''+REPLACE(@Dmcod,'''','''''')+'''    ORDER BY t.A02_Order
							               INSERT INTO #tempB09_PeiZhi_RenYuan VALUES(@renyuan)' , '' ,'BZFXB',
			            'XYRY' ,'SJDW' , 'bold' , '' ,'' ,'<br>','<br>', @porder ) ";
            #endregion

            #region 党委书记、局长
            // Two-post template. Both conditions keep persons who have an A02 row with $dmcod1 and
            // A0255=1 as well as an A02 row with $dmcod2, found by joining A02 to itself on A00.
            // Only the first code is tested against A0255, so the order of the two posted posts
            // changes which rows qualify.
            string strSQLtwoL = @"--单位ID 00000000-0000-0000-0000-58C88B904160

            DECLARE @b00 UNIQUEIDENTIFIER
            SET @b00='$b00'	--00000000-0000-0000-0000-58C88B904160 
            declare @porder int  
            declare @newID UNIQUEIDENTIFIER 
            declare @Dmcod nvarchar(100)
            declare @Dmcpt nvarchar(200)
            declare @DWbuchong nvarchar(200)
            declare @dmcod1 nvarchar(100)
            declare @dmcod2 nvarchar(100)
            ----------------------------------1.现有人员  
            ----党委书记、局长
            ---select * from zb08 where dmcpt='党委书记' T13A  
            ---select * from zb08 where dmcpt='局长' 216A
            set @porder=$porder
            set @newID='$NEWID' 
            set @Dmcpt='$Dmcpt'--党委书记、局长
            set @dmcod1='$dmcod1'	--T13A
            set @dmcod2='$dmcod2'	--216A
            IF NOT EXISTS(SELECT * FROM dbo.B09_PeiZhi WHERE recordid=@newID)
            INSERT INTO dbo.B09_PeiZhi
                    ( recordid ,  B00 ,  ZhiWu_PeiZhi_info ,  ZhiWu_PeiZhi_condition ,  RenYuan_PeiZhi_info ,  RenYuan_PeiZhi_condition ,
                      B09_Dmcod , functiontype ,   classtype , Template , Style , 
                      RenYuan_ChangeLineBefore , RenYuan_ChangeLineAfter,  ZhiWu_ChangeLineBefore , ZhiWu_ChangeLineAfter ,  P_Order
                    )
            VALUES  ( @newID , @B00 , @Dmcpt+'$count名' ,'
					            DECLARE @count int; 
							            SELECT @count= COUNT(DISTINCT a01.a00)  FROM a01 
							            INNER JOIN A02 ON dbo.A01.A00 = dbo.A02.A00 AND A02.A0255=1 
							            INNER JOIN dbo.A01_Function ON A01_Function.A00 = A01.A00
							            INNER JOIN dbo.A02_Function ON A02_Function.A00 = A01.A00 AND  A02_Function.A0201B=''$B00''
							            INNER JOIN ( SELECT  DISTINCT  A02_Function.RecordID AS col1
								             FROM   A02_Function
								             WHERE  ( A02_Function.A0201B = ''$B00'' )
							               ) cdttable ON A02_Function.RecordID = cdttable.col1
							            INNER JOIN a01_jb03_r ON dbo.A01.A00 = dbo.A01_JB03_R.A00
							            left join BJ120 on BJXA0230=bj120.Dmcod 
							            inner join (select distinct A.A00 from A02 A 
							            inner join (select * from A02 where A0215B='''+REPLACE(@dmcod1,'''','''''')+''' and A0255=1) B on A.A00=B.A00 
 							            where A.A0215B='''+REPLACE(@dmcod2,'''','''''')+''') temp on temp.A00=a01.A00							  
							            WHERE 1=1   and a01_jb03_r.Dmcod in (''01'',''03'',''57'') 
							            AND A02.A0201B=''$B00'' AND bjxa0109=''1'' and ISNULL(BJXA0201C,'''')=''''  AND A0221 IN (''0121'',''0122'')  
 							            INSERT INTO #tempB09_PeiZhi_Count VALUES(@count)
						            ' , '$renyuan' ,'
						            DECLARE @renyuan NVARCHAR(2000);SET @renyuan=''''; 
							            SELECT @renyuan=@renyuan+A0101+''（''+SUBSTRING(A01_A0107,3,5)+
								            case when ISNULL(BJXA0230,'''')<>'''' then ''，''+case  BJXA0230 when ''10'' 
								            then ''兼'' when ''11'' then''军转'' else  dmcpt end else '''' end +''）''+''<br>''  FROM(SELECT DISTINCT A0101,A01_A0107,
							            BJXA0230,DmCpt,A02_Order FROM  A01
							            INNER JOIN A02 ON dbo.A01.A00 = dbo.A02.A00 AND A02.A0255=1 
							            INNER JOIN dbo.A01_Function ON A01_Function.A00 = A01.A00
							            INNER JOIN dbo.A02_Function ON A02_Function.A00 = A01.A00 AND  A02_Function.A0201B=''$B00''
							            INNER JOIN ( SELECT  DISTINCT  A02_Function.RecordID AS col1
								             FROM   A02_Function
								             WHERE  ( A02_Function.A0201B = ''$B00'' )
							               ) cdttable ON A02_Function.RecordID = cdttable.col1
							            INNER JOIN a01_jb03_r ON dbo.A01.A00 = dbo.A01_JB03_R.A00
							            left join BJ120 on BJXA0230=bj120.Dmcod 
							            inner join (select distinct A.A00 from A02 A 
							            inner join (select * from A02 where A0215B='''+REPLACE(@dmcod1,'''','''''')+''' and A0255=1) B on A.A00=B.A00 
 							            where A.A0215B='''+REPLACE(@dmcod2,'''','''''')+''') temp on temp.A00=a01.A00						  
							            WHERE 1=1   and a01_jb03_r.Dmcod in (''01'',''03'',''57'') 
							            AND A02.A0201B=''$B00'' AND bjxa0109=''1'' and ISNULL(BJXA0201C,'''')=''''  AND A0221 IN (''0121'',''0122'') )T 
						                ORDER BY A02_Order
							               INSERT INTO #tempB09_PeiZhi_RenYuan VALUES(@renyuan)
							            ' , '' ,'BZFXB', 'XYRY' ,'SJDW' , 'bold' , '' ,'' ,'<br>','<br>', @porder )			
			            ";
            #endregion
            // Loaded on every request, before any branch, because the get and save branches reach
            // GetPositionConfigrationContent, which reads this dictionary.
            dicBasepositions = GetZB08Dictionary();//在此赋值,以便以后用
            // B00 and the unit's B0104 name are set for every event type. data_calculateperson
            // later overwrites B00 with the unit part of a | separated value.
            form.Ctx.Put("B00", B00);
            form.Ctx.Put("DepartName", GetDepartmentNameByB00(B00));

            // With no type parameter none of the branches runs, and the forward looked up has an
            // empty name.
            if (!string.IsNullOrEmpty(strEventType))
            {
                switch (strEventType)
                {
                    case "main"://载入老页面
                        break;
                    // Both lists are reloaded together. The same pair follows every change to B09
                    // or B09_PeiZhi below, so the page shows the state after the change.
                    case "data":
                        {
                            DataTable dt_Data = GetData_AuditPositions(B00);
                            DataTable dt_CFG = GetData_Configrations(B00);
                            form.Ctx.Put("dt_AuditPositions", dt_Data);
                            form.Ctx.Put("dt_CalculateConfig", dt_CFG);
                            break;
                        }
                    case "save_AuditedPositions"://保存添加
                        {
                            // The insert result is not checked. The lists are reloaded whether or
                            // not it succeeded.
                            Save_AuditedPosition(B00, strJobCod, strJobCount);
                            DataTable dt_Data = GetData_AuditPositions(B00);
                            DataTable dt_CFG = GetData_Configrations(B00);
                            form.Ctx.Put("dt_AuditPositions", dt_Data);
                            form.Ctx.Put("dt_CalculateConfig", dt_CFG);
                            strEventType = "data";
                            break;
                        }
                    case "delete_AuditedPositions":
                        {
                            // B00 is passed as empty, so only the recordid filter is added. An
                            // empty recordid makes DeleteFromB09 return without deleting.
                            DeleteFromB09("", strRecordID);
                            DataTable dt_Data = GetData_AuditPositions(B00);
                            DataTable dt_CFG = GetData_Configrations(B00);
                            form.Ctx.Put("dt_AuditPositions", dt_Data);
                            form.Ctx.Put("dt_CalculateConfig", dt_CFG);
                            strEventType = "data";
                            break;
                        }
                    // The lowered tablename selects which ordering to change. Any other value
                    // skips the move but still reloads both lists. strEventType stays moveup, so
                    // the forward of that name is used.
                    case "moveup":
                        if (strTableName.ToLower() == "b09")
                        {
                            Move_OrderB09(strRecordID, "up");
                        }
                        else if (strTableName.ToLower() == "b09_peizhi")
                        {
                            // The bool only tells whether the batch ran. A move that found no
                            // neighbour also returns true.
                            bool bl = Move_OrderB09_peizhi(strRecordID, "up");
                        }
                        {
                            DataTable dt_Data = GetData_AuditPositions(B00);
                            DataTable dt_CFG = GetData_Configrations(B00);
                            form.Ctx.Put("dt_AuditPositions", dt_Data);
                            form.Ctx.Put("dt_CalculateConfig", dt_CFG);
                            break;
                        }
                    // Mirrors moveup in the other direction. Each Move method decides for itself
                    // which neighbouring row takes part in the swap.
                    case "movedown":
                        if (strTableName.ToLower() == "b09")
                        {
                            Move_OrderB09(strRecordID, "down");
                        }
                        else if (strTableName.ToLower() == "b09_peizhi")
                        {
                            bool bl = Move_OrderB09_peizhi(strRecordID, "down");
                        }
                        {
                            DataTable dt_Data = GetData_AuditPositions(B00);
                            DataTable dt_CFG = GetData_Configrations(B00);
                            form.Ctx.Put("dt_AuditPositions", dt_Data);
                            form.Ctx.Put("dt_CalculateConfig", dt_CFG);
                            break;
                        }
                    // Computes one configuration's persons for display. It first works out the
                    // unit type from the unit's B09_PeiZhi rows, then picks the unit name column
                    // by that type, and finally builds one row per person.
                    case "data_calculateperson":
                        {
                            string memo = "";
                            // This branch needs the B00 parameter, since it calls ToString on it
                            // directly. A value such as text|id is split at |, and the second
                            // segment becomes the unit id used for the rest of the branch.
                            string queryB00 = request["B00"].ToString();
                            if (queryB00.Contains("|"))
                            {
                                memo = queryB00.Split('|')[0];
                                queryB00 = queryB00.Split('|')[1];
                            }
                            form.Ctx.Put("B00", queryB00);
                            if (strEventType == "search")
                            {
                                // Only runs when the event type is search. CombinebB00 is cut into
                                // two ids by SUBSTRING from 0 for 37, which yields its first 36
                                // characters, and from 38 onward. So two 36-character ids joined
                                // by one comma are separated exactly.
                                string strcacluateSql = @"DECLARE @temp NVARCHAR(100)
								DECLARE @CombindB00 NVARCHAR(300)
								SET @CombindB00=''
								SET @temp=''
                                SET @temp= (SELECT DISTINCT Template FROM dbo.B09_PeiZhi WHERE B00='{0}')
                                SET @CombindB00=(SELECT DISTINCT CombinebB00 FROM dbo.B09_PeiZhi WHERE B00='{0}')
                                IF(@temp='SJDW')
									EXEC ComputeStatInfoSJDW '{0}'
                                ELSE IF(@temp='RD' OR @temp ='ZX')
                                BEGIN
									EXEC ComputeStatInfoRDZX '{0}'
									DECLARE @RDZX  NVARCHAR(100)
									DECLARE @FJLZ NVARCHAR(100)
									SET @RDZX =(SELECT SUBSTRING(@CombindB00,0,37))
									SET @FJLZ=(SELECT SUBSTRING(@CombindB00,38,LEN(@CombindB00)))
									EXEC ComputeStatInfoRDZX @RDZX
									EXEC ComputeStatInfoFJLZ @FJLZ
                                END
                                ELSE IF(@temp='FJLZ')
                                BEGIN
									EXEC ComputeStatInfoFJLZ '{0}'
									DECLARE @RD  NVARCHAR(100)
									DECLARE @ZX NVARCHAR(100)
									SET @RD =(SELECT SUBSTRING(@CombindB00,0,37))
									SET @ZX=(SELECT SUBSTRING(@CombindB00,38,LEN(@CombindB00)))
									EXEC ComputeStatInfoRDZX @RD
									EXEC ComputeStatInfoRDZX @ZX
                                end
                                ELSE IF(@temp='QW' OR @temp ='ZF')
									BEGIN
									EXEC ComputeStatInfoQLD '{0}'
									EXEC dbo.ComputeStatInfoQLD @CombindB00
									END
                                ELSE
									BEGIN
									EXEC ComputeStatInfoQTDW '{0}'
									END";
                                strcacluateSql = string.Format(strcacluateSql, EscapeSqlValue(queryB00));
                                SolraDex.GBXXGL.DataSource.ExecuteNonQuery(strcacluateSql);
                            }
                            // Reads the template and CombinebB00 of the unit's configuration rows,
                            // with B0101 of the unit its B0144B points to. The left join leaves
                            // that name empty when no such unit exists.
                            string strSQLUnitType = @"
                SELECT DISTINCT Template,B09_PeiZhi.B00,CombinebB00 ,B.B0101 AS B0101 FROM dbo.B09_PeiZhi
                     INNER JOIN dbo.B01 ON B01.B00 = B09_PeiZhi.B00 LEFT JOIN dbo.B01 B ON B01.B0144B=B.B00 
                     WHERE B09_PeiZhi.B00='{0}'
            ";
                            strSQLUnitType = string.Format(strSQLUnitType, EscapeSqlValue(queryB00));
                            DataTable dt_SQLUnitType = SolraDex.GBXXGL.DataSource.ExecuteQuery(strSQLUnitType);
                            // When the unit has no configuration rows, all of these keep their
                            // defaults. UnitType is then SJ and the tab name comes from B0104.
                            string UnitType = "SJ", memo_RenDa = "", memo_XieShang = "", memo_ZhengFu = "", CombinebB00_QW = "", CombinebB00_ZF = "", CombinebB00_RD = "", CombinebB00_ZX = "", CombinebB00_FJLZ = "";
                            if (dt_SQLUnitType.Rows.Count > 0)
                            {
                                // Only the first row is read. If the unit's rows differ in
                                // template or CombinebB00, DISTINCT returns several rows and the
                                // others are ignored.
                                string Template = dt_SQLUnitType.Rows[0][0].ToString();
                                if (Template == "SJDW")
                                {
                                    UnitType = "SJ";
                                }
                                else if (Template == "QW" || Template == "ZF")
                                {
                                    // QW and ZF units pair with one other unit. The unit itself
                                    // fills the slot of its own template, and CombinebB00 fills
                                    // the other.
                                    UnitType = "QLD";
                                    // memo_ZhengFu and memo_RenDa take B0101 of the unit
                                    // referenced through B0144B, which is empty when that
                                    // reference has no B01 row.
                                    memo_ZhengFu = dt_SQLUnitType.Rows[0]["B0101"].ToString();
                                    if (Template == "QW")
                                    {
                                        CombinebB00_QW = dt_SQLUnitType.Rows[0]["B00"].ToString();
                                        CombinebB00_ZF = dt_SQLUnitType.Rows[0]["CombinebB00"].ToString();
                                    }
                                    else
                                    {
                                        CombinebB00_ZF = dt_SQLUnitType.Rows[0]["B00"].ToString();
                                        CombinebB00_QW = dt_SQLUnitType.Rows[0]["CombinebB00"].ToString();
                                    }
                                }
                                else if (Template == "RD" || Template == "ZX" || Template == "FJLZ")
                                {
                                    // RD, ZX and FJLZ units form a group of three. The unit fills
                                    // its own slot, and the two ids in CombinebB00 fill the other
                                    // two in a fixed order per template.
                                    UnitType = "RDZX";
                                    memo_RenDa = dt_SQLUnitType.Rows[0]["B0101"].ToString();
                                    if (Template == "RD")
                                    {
                                        CombinebB00_RD = dt_SQLUnitType.Rows[0]["B00"].ToString();
                                        // CombinebB00 must hold two ids separated by a comma, or
                                        // the index 1 after Split throws. For an RD unit with X,Y,
                                        // ZX gets X and FJLZ gets Y. An FJLZ unit with the same
                                        // value gets RD = X and ZX = Y.
                                        CombinebB00_ZX = dt_SQLUnitType.Rows[0]["CombinebB00"].ToString().Split(',')[0];
                                        CombinebB00_FJLZ = dt_SQLUnitType.Rows[0]["CombinebB00"].ToString().Split(',')[1];
                                    }
                                    else if (Template == "ZX")
                                    {
                                        CombinebB00_ZX = dt_SQLUnitType.Rows[0]["B00"].ToString();
                                        CombinebB00_RD = dt_SQLUnitType.Rows[0]["CombinebB00"].ToString().Split(',')[0];
                                        CombinebB00_FJLZ = dt_SQLUnitType.Rows[0]["CombinebB00"].ToString().Split(',')[1];
                                    }
                                    else
                                    {
                                        CombinebB00_FJLZ = dt_SQLUnitType.Rows[0]["B00"].ToString();
                                        CombinebB00_RD = dt_SQLUnitType.Rows[0]["CombinebB00"].ToString().Split(',')[0];
                                        CombinebB00_ZX = dt_SQLUnitType.Rows[0]["CombinebB00"].ToString().Split(',')[1];
                                    }
                                }
                            }
                            // Only UnitType reaches the view. The memo and CombinebB00 values
                            // filled above are not put into the context here.
                            form.Ctx.Put("UnitType", UnitType);
                            string depname = "";
                            // The unit must exist in B01, since Rows[0] is read without a count
                            // check. SJ units show B0104 and every other type shows B0101.
                            string strSQLDepName = "select B0101,B0104 from B01 where B00 = '" + EscapeSqlValue(queryB00) + "'";
                            DataTable dtDepName = SolraDex.GBXXGL.DataSource.ExecuteQuery(strSQLDepName);
                            //SJ
                            if (UnitType == "SJ")
                            {
                                depname = dtDepName.Rows[0]["B0104"].ToString();
                            }
                            else
                            {
                                depname = dtDepName.Rows[0]["B0101"].ToString();
                            }


                            form.Ctx.Put("TabUnitName", depname);

                            // Inside this case strEventType is still data_calculateperson, so the
                            // inner switch always fills dt_calculateperson.
                            DataTable dt_calculateperson = new DataTable();
                            switch (strEventType)
                            {
                                case "data_calculateperson":
                                    // strRecordID selects the single configuration row whose
                                    // persons are computed, and queryB00 is the unit they are
                                    // looked up in.
                                    dt_calculateperson = GetData_calculateperson(queryB00, strRecordID);
                                    form.Ctx.Put("dt_calculateperson", dt_calculateperson);
                                    break;
                            }
                            break;
                        }
                    case "get_configrationcontent":
                        {
                            // Loads the posts of one configuration row for the edit form. ifShowTR
                            // is false here and true in the add view, which is how the view tells
                            // the two apart.
                            DataTable dt_CnfgConts = GetPositionConfigrationContent(B00, strRecordID);
                            form.Ctx.Put("dt_ConfigrationContent", dt_CnfgConts);
                            form.Ctx.Put("ifShowTR", false);
                            break;
                        }
                    case "add_configrationcontent":
                        {
                            // No data is loaded. The view only receives ifShowTR as true, together
                            // with the common B00, DepartName and strRecordID values.
                            form.Ctx.Put("ifShowTR", true);
                            break;
                        }
                    case "get_configrationcontentmain":
                        {
                            // Same data as get_configrationcontent without ifShowTR.
                            // save_configrationcontent ends by forwarding here.
                            DataTable dt_CnfgConts = GetPositionConfigrationContent(B00, strRecordID);
                            form.Ctx.Put("dt_ConfigrationContent", dt_CnfgConts);
                            break;
                        }
                    case "save_configrationcontent":
                        {
                            // The json parameter must be present and must deserialize to a list.
                            // The list length chooses the template below.
                            string json = request["json"].ToString();
                            List<Info_CfgContents> listInfo = JsonConvert.DeserializeObject<List<Info_CfgContents>>(json);
                            string strSQL = " ";
                            // Counts other than 1, 2 or 3 leave strSQL as a single space. In that
                            // case only the delete of an edited row is sent and no row is
                            // inserted. An empty list throws further down, where $Dmcod is filled
                            // from the first item.
                            switch (listInfo.Count.ToString())
                            {
                                case "3":
                                    // Names are joined in posted order with 、, so A, B and C give
                                    // A、B、C, and each code goes to the token with the same
                                    // position. Values pass through EscapeSqlValue because the
                                    // tokens sit inside quoted literals of the template.
                                    strSQL = strSql.Replace("$Dmcpt", EscapeSqlValue(listInfo[0].Cpt.Trim() + "、" + listInfo[1].Cpt.Trim() + "、" + listInfo[2].Cpt.Trim())).Replace("$dmcod1", EscapeSqlValue(listInfo[0].Cod.Trim())).Replace("$dmcod2", EscapeSqlValue(listInfo[1].Cod.Trim())).Replace("$dmcod3", EscapeSqlValue(listInfo[2].Cod.Trim()));
                                    break;
                                case "2":
                                    // Same pattern as three posts, with strSQLtwoL and only
                                    // $dmcod1 and $dmcod2. The first posted post is the one that
                                    // strSQLtwoL tests against A0255.
                                    strSQL = strSQLtwoL.Replace("$Dmcpt", EscapeSqlValue(listInfo[0].Cpt.Trim() + "、" + listInfo[1].Cpt.Trim())).Replace("$dmcod1", EscapeSqlValue(listInfo[0].Cod.Trim())).Replace("$dmcod2", EscapeSqlValue(listInfo[1].Cod.Trim()));
                                    break;
                                case "1":
                                    // A single post with a unit text uses strSQLSJAndOther. Its
                                    // stored name is the unit text directly followed by the post
                                    // name, so U and P give UP.
                                    if (!string.IsNullOrEmpty(listInfo[0].Danwei.Trim()))
                                    {
                                        strSQL = strSQLSJAndOther.Replace("$DWbuchong", EscapeSqlValue(listInfo[0].Danwei.Trim()));
                                        strSQL = strSQL.Replace("$Dmcpt", EscapeSqlValue(listInfo[0].Danwei.Trim() + listInfo[0].Cpt.Trim()));
                                    }
                                    else
                                    {//书记的bug,需要判断是不是中管干部,还有其他单位部长这一块
                                        // Flags are tested in this order, so IsZGGB is preferred
                                        // over IsSLD, and both are ignored when Danwei has text.
                                        if (listInfo[0].IsZGGB.ToLower().Trim() == "true")
                                        { strSQL = strSQLZGGB; }
                                        else if (listInfo[0].IsSLD.ToLower().Trim() == "true")
                                        { strSQL = strSQLSJ; }
                                        else
                                        {
                                            if (true) //（职务已经包括在其他组合职务中）
                                            {
                                                //巡视员特判,排名后移
                                                string[] strarryHadPosition = new string[1];
                                                // Lists the unit's other configuration names. The
                                                // row being edited is left out, so an edited post is
                                                // not matched against its own stored name.
                                                string strHadSql = " select ZhiWu_PeiZhi_info from B09_PeiZhi where B00 = '" + EscapeSqlValue(B00) + "' " + (string.IsNullOrEmpty(strRecordID) ? "" : " and recordid <> '" + EscapeSqlValue(strRecordID) + "' ");
                                                DataTable dt_hadTable = DataSource.ExecuteQuery(strHadSql);
                                                if (dt_hadTable != null && dt_hadTable.Rows.Count > 0)
                                                {
                                                    // The array is sized to the result, and entries for
                                                    // names without 、 are left null.
                                                    strarryHadPosition = new string[dt_hadTable.Rows.Count];
                                                    for (int i = 0; i < dt_hadTable.Rows.Count; i++)
                                                    {
                                                        // Only combined names, which contain 、, are kept.
                                                        // Each is wrapped in 、 on both sides after removing
                                                        // $count名, so A、B$count名 becomes 、A、B、. The search
                                                        // that follows skips the null entries.
                                                        if (dt_hadTable.Rows[i][0].ToString().Contains("、"))
                                                        {
                                                            strarryHadPosition[i] = "、" + dt_hadTable.Rows[i][0].ToString().Replace("$count名", "") + "、";
                                                        }
                                                    }
                                                }
                                                bool blIsHadPosition = false;
                                                for (int j = 0; j < strarryHadPosition.Length; j++)
                                                {
                                                    // The trimmed post name is matched together with its
                                                    // "、" delimiters, so only a whole post name inside a
                                                    // combination matches.
                                                    if (strarryHadPosition[j] != null && strarryHadPosition[j].Contains("、" + listInfo[0].Cpt.Trim() + "、"))
                                                    {
                                                        blIsHadPosition = true ? true : false;
                                                    }
                                                }
                                                // A post found inside a combination uses
                                                // strSQLBaseLeader, which counts only holders of
                                                // that post alone. Otherwise strSQLXSY stores the
                                                // code for a direct count. With a stored A、B, saving
                                                // B picks strSQLBaseLeader and saving C picks
                                                // strSQLXSY.
                                                if (!blIsHadPosition)
                                                {
                                                    strSQL = strSQLXSY;
                                                }
                                                else
                                                {
                                                    strSQL = strSQLBaseLeader;
                                                }
                                            }
                                        }
                                        // The three single-post templates chosen in this branch
                                        // take the trimmed post name unchanged as $Dmcpt.
                                        strSQL = strSQL.Replace("$Dmcpt", EscapeSqlValue(listInfo[0].Cpt.Trim()));
                                    }
                                    break;
                                default:
                                    break;
                            }
                            string strdel = "";
                            // Every template takes the id of the inserted row from the $NEWID
                            // placeholder.
                            string strInsertRecordID = Guid.NewGuid().ToString();
                            int porder;
                            // Editing keeps the row's P_Order and deletes the old row in the same
                            // batch. The configuration therefore keeps its place but gets the new
                            // record id.
                            if (!string.IsNullOrEmpty(strRecordID))
                            {
                                porder = GetPorderInB09_peizhi(B00, strRecordID);
                                strdel = " delete from b09_peizhi where RecordID = '" + EscapeSqlValue(strRecordID) + "' ; ";
                            }
                            else
                            {
                                // A new row goes after the last one. With P_Order values 1, 2 and
                                // 5 it gets 6, and the first row of a unit gets 1.
                                porder = GetMaxPorderInb09_peizhi(B00) + 1;
                            }
                            // Replace is case-sensitive, so $Dmcod leaves the lower-case $dmcod1
                            // to $dmcod3 tokens alone, and $b00 leaves $B00 for later. $NEWID and
                            // $porder go in without EscapeSqlValue because they are a Guid string
                            // and an integer.
                            strSQL = strSQL.Replace("$b00", EscapeSqlValue(B00)).Replace("$NEWID", strInsertRecordID).Replace("$porder", porder.ToString()).Replace("$Dmcod", EscapeSqlValue(listInfo[0].Cod.Trim()));
                            
                            //保存和当前页插入一条语句
                            try
                            {
                                // The delete and the insert are sent as one batch. An exception is
                                // caught with no action, and the content is still reloaded for the
                                // new id.
                                SolraDex.GBXXGL.DataSource.ExecuteNonQuery(strdel + strSQL);
                            }
                            catch 
                            {
                            }
                            // From here strRecordID names the newly inserted row. That value is
                            // also what is put into the context at the end.
                            strRecordID = strInsertRecordID;
                            DataTable dt_CnfgConts = GetPositionConfigrationContent(B00, strRecordID);
                            form.Ctx.Put("dt_ConfigrationContent", dt_CnfgConts);
                            strEventType = "get_configrationcontentmain";
                            break;
                        }
                    case "del_configration":
                        {
                            // Deletes by recordid only, then reloads both lists and renders with
                            // the data forward.
                            DeleteFromB09_peizhi("", strRecordID);
                            DataTable dt_Data = GetData_AuditPositions(B00);
                            DataTable dt_CFG = GetData_Configrations(B00);
                            form.Ctx.Put("dt_AuditPositions", dt_Data);
                            form.Ctx.Put("dt_CalculateConfig", dt_CFG);
                            strEventType = "data";
                            break;
                        }
                    default:
                        break;
                }
            }
            // Set for every event after the switch, so the view receives the id that a save may
            // have replaced.
            form.Ctx.Put("strRecordID", strRecordID);
            return mapping.FindForward(strEventType); ;
        }
        #endregion

        /// <summary>
        /// 转义拼入SQL字符串常量的值
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value stays inside a quoted SQL literal, so a'b
            // becomes a''b. Null passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Lists the persons of unit B00, limited to bjxa0109 = 1 and the listed a01_jb03_r codes,
        /// with order, marks, post text, fYearMonth from dbo.datefmt1 and remark. fPositionCodes
        /// concatenates the person's A0215B values from A02 rows of this unit with A0255 not 0,
        /// each followed by a comma, such as P1,P2,. The GROUP BY collapses the duplicate rows that
        /// the left join to A02 creates.
        /// </summary>
        private DataTable GetData_PersonPosition(string B00)
        {
            DataTable dt = new DataTable();
            string sql = @"
                    SELECT DISTINCT A.a00 AS a00,a01.A0101 as fName, a02_function.a02_order AS fOrder
                    	, a01_function.markinfo AS fStarMark 
                    	, a02_function.a02_a0215_bjxa0202 AS fPositons
                    	, dbo.datefmt1(a01.a0107) AS fYearMonth 
                    	, a02_function.unitmemo AS fRemark
                    	,a01_jb03_r.dmcod as fPositionType
                    	,(select A0215B+',' from A02 B where B.A00 = A.A00 and B.A0255 != '0' and  b.A0201B = '" + EscapeSqlValue(B00) + @"'  FOR XML PATH('')) as fPositionCodes 
                    FROM a01 
                    	INNER JOIN a02_function ON a01.a00 = a02_function.a00 
                    	LEFT JOIN a01_function ON a01.a00 = a01_function.a00 
                    	INNER JOIN a01_jb03_r ON a01.a00 = a01_jb03_r.a00
                    	INNER JOIN (
                    		SELECT DISTINCT a02_function.recordid AS col1
                    		FROM a02_function
                    		WHERE a02_function.a0201b = '" + EscapeSqlValue(B00) + @"'
                    	) cdttable
                    	ON a02_function.recordid = cdttable.col1
                    	left join A02 A on A.A00 = A01.A00 and A.A0255 != '0'
                    WHERE a01.bjxa0109 = 1
                    	AND a01_jb03_r.dmcod IN ( '01',  '02',  '03',  '05',  '51',  '52',  '55',  '56',  '57' )  
                    group by A.a00,a01.A0101 
                    	, a02_function.a02_order 
                    	, a01_function.markinfo
                    	 --, a01_function.a01_a0101 
                    	 , a02_function.a02_a0215_bjxa0202 
                    	, dbo.datefmt1(a01.a0107) 
                    	, a02_function.unitmemo 
                    	, a01_jb03_r.dmcod   
                    ORDER BY fOrder";
            dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        /// <summary>
        /// Lists the unit's B09 posts with the highest ID first, numbering fOrder from 1 in that
        /// order and taking the name from ZB08. A code missing from ZB08 gives an empty fPosition
        /// through the left join.
        /// </summary>
        private DataTable GetData_AuditPositions(string B00)
        {
            DataTable dt = new DataTable();
            string sql = @" 
                        select ROW_NUMBER() over (order by  b09.id desc) as fOrder
                            ,b09.B00
                            ,b09.RecordID
                        	,b09.B0901B as fPositionCode
                        	,ZB08.dmcpt as fPosition
                        	,b09.B0911 as fAuditCount
                        from B09 
                        	left join ZB08 on b09.B0901B = zb08.dmcod
                        where B00 = '" + EscapeSqlValue(B00) + @"'
                        order by b09.id desc";
            dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        /// <summary>
        /// Lists the unit's configuration rows by P_Order, numbering them from 1 and stripping the
        /// $count名 token from the stored name. fID carries P_Order itself, not the record id.
        /// </summary>
        private DataTable GetData_Configrations(string B00)
        {
            DataTable dt = new DataTable();
            string sql = @"
                        select ROW_NUMBER() over (order by  B09_PeiZhi.P_Order) as forder
                            ,B09_PeiZhi.RecordID
                            ,B09_PeiZhi.B00
                        	,B09_PeiZhi.B09_Dmcod 
                        	,REPLACE( B09_PeiZhi.ZhiWu_PeiZhi_info,'$count名','') as fPositions
                        	,B09_PeiZhi.P_Order as fID
                        from B09_PeiZhi  
                        where B00 = '" + EscapeSqlValue(B00) + "' order by B09_PeiZhi.P_Order";
            dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        /// <summary>
        /// 更新B09：审批岗位的序号
        /// </summary>
        /// <param name="recordid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool Move_OrderB09(string recordid, string type)
        {
            // Returns true when a statement was built and ran without an exception. An unknown
            // type returns false without touching the database.
            bool rBool = false;
            string strSql = "";
            switch (type.ToLower())
            {
                case "up":
                    // Moving up swaps IDs with the row whose ID is one higher, which is listed
                    // above it because the lists sort by ID descending. The neighbour is updated
                    // first, while @nowID still holds the old value. With @nowID 3, the row with
                    // ID 4 becomes 3 and then this row becomes 4.
                    strSql = @"declare @B00 nvarchar(50)
                            declare @nowID nvarchar(10)
                            DECLARE @RecordCount nvarchar(10)
                            select @B00=B00,@nowID=ID from B09 where RecordID = '" + EscapeSqlValue(recordid) + @"'
                            SELECT @RecordCount=COUNT(1) FROM B09 where B00 = @B00 
                            if(@nowID != @RecordCount-1 )
                            begin 
                            	update B09 set ID = @nowID where B00 = @B00 and ID = @nowID+1
                            	update B09 set ID = @nowID+1 where RecordID = '" + EscapeSqlValue(recordid) + @"' 
                            end ";
                    break;
                case "down":
                    // Moving down swaps with the row whose ID is one lower, in the same order.
                    // With @nowID 3, the row with ID 2 becomes 3 and then this row becomes 2.
                    strSql = @"declare @B00 nvarchar(50)
                            declare @nowID nvarchar(10)
                            DECLARE @RecordCount nvarchar(10)
                            select @B00=B00,@nowID=ID from B09 where RecordID = '" + EscapeSqlValue(recordid) + @"'
                            SELECT @RecordCount=COUNT(1) FROM B09 where B00 = @B00 
                            if(@nowID != 0 )
                            begin 
                            	update B09 set ID = @nowID where B00 = @B00 and ID = @nowID-1
                            	update B09 set ID = @nowID-1 where RecordID = '" + EscapeSqlValue(recordid) + @"' 
                            end ";
                    break;
                default:
                    break;
            }
            if (!string.IsNullOrEmpty(strSql))
            {
                try
                {
                    DataSource.ExecuteNonQuery(strSql);
                    rBool = true;
                }
                catch
                {
                    rBool = false;
                }
            }
            return rBool;
        }
        /// <summary>
        /// 更新b09_peizhi的排序
        /// </summary>
        /// <param name="recordid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool Move_OrderB09_peizhi(string recordid, string type)
        {
            // Returns true when the batch ran without an exception, whether or not a swap
            // happened.
            bool rBool = false;
            string strSql = "";
            switch (type.ToLower())
            {
                case "up":
                    // P_Order values need not be consecutive, so the unit's rows are first ranked
                    // by P_Order in a temporary table, and the neighbour is the row ranked one
                    // lower. Their P_Order values are then exchanged. With values 1, 2 and 5,
                    // moving the third row up gives it 2 and the second row 5. For the first row
                    // no neighbour exists, @nowPorder2 stays null and both updates are skipped.
                    strSql = @"
                        declare @nowForder nvarchar(10)
                        declare @nowRecordID nvarchar(50)
                        declare @nowPorder nvarchar(50) 
                        declare @nowForder2 nvarchar(10)
                        declare @nowRecordID2 nvarchar(50)
                        declare @nowPorder2 nvarchar(50)
                        
                        set @nowRecordID = '" + EscapeSqlValue(recordid) + @"'
                        
                        if exists (select * from tempdb.dbo.sysobjects where id = object_id(N'tempdb..#tempB09_PeiZhi') and type='U')
                        begin
                        	drop table #tempB09_PeiZhi  
                        end
                        
                        select ROW_NUMBER() over (order by p_order) as forder ,recordid ,P_Order
                        into #tempB09_PeiZhi
                        from B09_PeiZhi
                        where B00 = (select B00 from B09_PeiZhi where recordid = @nowRecordID )
                        
                        select @nowForder=forder,@nowRecordID=recordid,@nowPorder=P_Order from #tempB09_PeiZhi where recordid = @nowRecordID  --        当前项
                        select @nowForder2=forder,@nowRecordID2=recordid,@nowPorder2=P_Order from #tempB09_PeiZhi where forder = @nowForder-1	        --上一项   
                        if(isnull(@nowPorder2,'') != '' and isnull(@nowPorder,'') != '')
						begin
                        update B09_PeiZhi set P_Order = @nowPorder2 where recordid = @nowRecordID  --修改当前项
                        update B09_PeiZhi set P_Order = @nowPorder where recordid = @nowRecordID2  --修改上一项
                        end
                        drop table #tempB09_PeiZhi  ";
                    break;
                case "down":
                    // Same as moving up with rank plus one, so the last row does not move. A
                    // #tempB09_PeiZhi left in the session is dropped before the table is rebuilt.
                    strSql = @"
                        declare @nowForder nvarchar(10)
                        declare @nowRecordID nvarchar(50)
                        declare @nowPorder nvarchar(50) 
                        declare @nowForder2 nvarchar(10)
                        declare @nowRecordID2 nvarchar(50)
                        declare @nowPorder2 nvarchar(50)
                        
                        set @nowRecordID = '" + EscapeSqlValue(recordid) + @"'
                        
                        if exists (select * from tempdb.dbo.sysobjects where id = object_id(N'tempdb..#tempB09_PeiZhi') and type='U')
                        begin
                        	drop table #tempB09_PeiZhi  
                        end
                        
                        select ROW_NUMBER() over (order by p_order) as forder ,recordid ,P_Order
                        into #tempB09_PeiZhi
                        from B09_PeiZhi
                        where B00 = (select B00 from B09_PeiZhi where recordid = @nowRecordID )
                        
                        
                        select @nowForder=forder,@nowRecordID=recordid,@nowPorder=P_Order from #tempB09_PeiZhi where recordid = @nowRecordID  --        当前项
                        select @nowForder2=forder,@nowRecordID2=recordid,@nowPorder2=P_Order from #tempB09_PeiZhi where forder = @nowForder+1	--下 一项   
                        if(isnull(@nowPorder2,'') != '' and isnull(@nowPorder,'') != '')
						begin
                        update B09_PeiZhi set P_Order = @nowPorder2 where recordid = @nowRecordID  --修改当前项 
                        update B09_PeiZhi set P_Order = @nowPorder where recordid = @nowRecordID2  --修改上一项
						end
                         
                        drop table #tempB09_PeiZhi  ";
                    break;
                default:
                    break;
            }

            if (!string.IsNullOrEmpty(strSql))
            {
                try
                {
                    DataSource.ExecuteNonQuery(strSql);
                    rBool = true;
                }
                catch
                {
                    rBool = false;
                }
            }
            return rBool;
        }
        /// <summary>
        /// getDataTable(事业单位)
        /// 根据b00，给datatble中的bjjb.*赋值
        /// </summary>
        /// <param name="B00"></param>
        /// <returns></returns>
        public DataTable getDataTableSJ(string B00)
        {
            /* BJJB604201 & BJJB603101 & BJJB604601 & BJJB604701 &BJJB604301 & BJJB604501 & BJJB603701 & BJJB604401,第二次载入相同
             * 将BJJB6042和BJJB6031赋值
             */
            string strisFirstLoadsql = @"
                            IF( SELECT ISNULL(isFirstLoad,'') as isFirstLoad FROM bjjb60 WHERE B00='{0}')=''	
							    BEGIN						
                                     UPDATE dbo.BJJB60 SET  BJJB604201=(SELECT '<br><b>职数</b><br>' + CASE ISNULL(BJXB0271, '')
                                            WHEN '' THEN '无'  ELSE ISNULL(BJXB0271, '')   END + '<br><br><b>机构设置及编制</b><br>'  + CASE WHEN ISNULL(BJJB6001, '') = '' THEN '无'  ELSE ISNULL(BJJB6001, '')  END
                                    FROM    BJJB60 LEFT JOIN B02 ON B02.B00='{0}'
                                    WHERE   BJJB60.B00 = '{0}') WHERE B00='{0}' 
									UPDATE bjjb60 SET  BJJB604202=BJJB604201 ,BJJB603102=BJJB603101, BJJB604602=BJJB604601 ,BJJB604702=BJJB604701
											,BJJB604302=BJJB604301,BJJB604502=BJJB604501,BJJB603702=BJJB603701,BJJB604402=BJJB604401  WHERE B00 = '{0}';
									UPDATE bjjb60 SET isFirstLoad ='false'	WHERE B00='{0}';
							    END
							";
            // The first batch does its work once per unit. When isFirstLoad is empty, it builds
            // BJJB604201 from B02 and BJJB60 text, showing 无 for empty parts, copies each listed
            // 01 column into its 02 column, and sets isFirstLoad to false so later loads skip it.
            // For a unit without a BJJB60 row the IF compares NULL with the empty string, which is
            // not true, so nothing changes.
            strisFirstLoadsql = string.Format(strisFirstLoadsql, EscapeSqlValue(B00));
            DataSource.ExecuteNonQuery(strisFirstLoadsql);

            // The cursor walks the newest Niandu of Examine_A01 for the unit, highest Pingjunfen
            // first and then A02_Order. For each row it appends the name, two spaces and the score
            // cast to two decimals, followed by <br>. The text goes into a one-row table variable
            // so it can be joined into BJJB6044, next to the top and bottom three items of the
            // newest Examine_B01 year. In those items line breaks become <br/> and empty parts
            // show 无.
            string strSql = @"
                    DECLARE @INFO NVARCHAR(1000)
                                SET @INFO='' 
                                DECLARE @fenshu NVARCHAR(100)
                                DECLARE CUR_A0101 CURSOR FOR	
                                    SELECT A0101 + '  '  + CONVERT(NVARCHAR(10), CAST(Pingjunfen AS decimal(15,2)))
									AS info FROM dbo.Examine_A01
									INNER JOIN a01 ON A01.A00 = Examine_A01.A00
									LEFT JOIN dbo.A02_Function ON dbo.A01.A00=dbo.A02_Function.A00 AND A02_function.A0201B = '{0}'
									
									WHERE unitid='{0}' AND Niandu = (SELECT MAX(Niandu) FROM dbo.Examine_A01 WHERE unitid='{0}')   ORDER BY pingjunfen DESC ,A02_Order 
                                OPEN CUR_A0101
                                FETCH NEXT FROM CUR_A0101 INTO @fenshu
                                WHILE @@FETCH_STATUS=0
                                BEGIN
	                                SET @INFO=@INFO+@fenshu+'<br>'
                                FETCH NEXT FROM CUR_A0101 INTO @fenshu
                                END     
                                CLOSE CUR_A0101
                                DEALLOCATE CUR_A0101
                    
            DECLARE @tb1 Table
            (
	            info NVARCHAR(1000),B00 UNIQUEIDENTIFIER
            )
            INSERT INTO @tb1 SELECT @INFO,'{0}'
                SELECT DISTINCT  B01.B00,B01.B0104,BJJB6040,
				                                 BJJB604201 AS BJJB6042 ,   --BJJB604202 
												 BJJB603101 AS BJJB6031 ,
				                                 BJJB604601 AS BJJB6046 ,
				                                 BJJB604701 as  BJJB6047,
				                                 BJJB604301  AS  BJJB6043 ,
				                                 BJJB604501  AS BJJB6045 ,
				                                 BJJB603701  AS BJJB6037 ,
												'<span id=''BJJB6044''  >'+'<br><b>领导班子考核</b><br>得分前三项:<br>'
                                             + case ISNULL(Qiansanxiang, '') when '' then '无' else REPLACE(Qiansanxiang,char(13)+char(10),'<br/>') end +'<br>得分后三项:<br>'+ case isnull(Housanxiang,'') when '' then '无' else REPLACE(Housanxiang,char(13)+char(10),'<br/>') end+'<br><br><b>领导干部考核</b><br>'+case isnull([@tb1].info,'') when '' then '无' else [@tb1].info end +'</span>' AS BJJB6044 ,
			                                    isnull(BJJB6038,'')  as BJJB6038 ,
			                                    isnull(BJJB6039,'')   as BJJB6039                                   
	                                FROM    B01
			                                INNER JOIN BJJB60 ON BJJB60.B00 = B01.B00
                                    left join Examine_B01 on Examine_B01.B00='{0}'  AND Examine_B01.Niandu=(SELECT MAX(Niandu) FROM dbo.Examine_B01 WHERE B00='{0}') 
                                     LEFT JOIN    
                                    @tb1 on [@tb1].B00='{0}'
                           where B01.B00 = '{0}' 
            ";
            // Every {0} takes the same quote-doubled unit id.
            strSql = string.Format(strSql, EscapeSqlValue(B00));
            DataTable dt = new DataTable();
            // One row is expected per unit. The inner join to BJJB60 returns no row for a unit
            // without a BJJB60 row.
            DataTable dt1 = SolraDex.GBXXGL.DataSource.ExecuteQuery(strSql);

            return dt1;
        }

        /// <summary>
        /// 计算配置职位的现有人员,按人员拆分成行
        /// </summary>
        /// <param name="b00"></param>
        /// <param name="recordid"></param>
        /// <returns></returns>
        private DataTable GetData_calculateperson(string b00, string recordid)
        {
            // Every row repeats the same position text and numbers the persons from 1 in the order
            // the dictionary enumerates them. An empty person text gives a table with its four
            // columns and no rows.
            DataTable dt = new DataTable();
            string strPositions, strPersons;
            Calculat_PersontionPersons(b00, recordid, out strPositions, out strPersons);
            Dictionary<string, string> dicPersons = Get_SplitedPersons(strPersons);
            dt.Columns.Add("no");
            dt.Columns.Add("positons");
            dt.Columns.Add("person");
            dt.Columns.Add("remark");
            int no = 1;
            foreach (KeyValuePair<string, string> person in dicPersons)
            {
                DataRow dr = dt.NewRow();
                dr["no"] = no;
                dr["positons"] = strPositions;
                dr["person"] = person.Key;
                dr["remark"] = person.Value;
                dt.Rows.Add(dr);
                no++;
            }
            return dt;
        }

        /// <summary>
        /// 按职位配置统计职位及现有人员
        /// </summary>
        /// <param name="b00"></param>
        /// <param name="recordid"></param>
        /// <param name="strPositions">职位</param>
        /// <param name="strPersons">人员</param>
        private void Calculat_PersontionPersons(string b00, string recordid, out string strPositions, out string strPersons)
        {
            // Both outputs stay empty when the query returns no row, as when recordid has no row
            // with functiontype BZFXB, classtype XYRY and template SJDW.
            strPositions = "";
            strPersons = "";
            // With a B09_Dmcod, persons are queried directly by A0215B. @count comes from COUNT
            // OVER a partition that holds every returned row, so three persons give 3, and a row
            // is written only when the count is above 0. Without one, the stored conditions run
            // with EXEC after $B00 is replaced by the quote-doubled unit id. The count and person
            // tables are created in this batch first, so the EXEC text, which runs in an inner
            // scope, can insert into them.
            string sql = @"
                    DECLARE @ZhiWu_PeiZhi_info NVARCHAR(200)
                    DECLARE @ZhiWu_PeiZhi_condition  NVARCHAR(2000)
                    DECLARE @RenYuan_PeiZhi_info NVARCHAR(200)
                    DECLARE @RenYuan_PeiZhi_condition NVARCHAR(2000)
                    DECLARE @B09_Dmcod NVARCHAR(50)
                    DECLARE @Style NVARCHAR(20)  
                    DECLARE @classtype NVARCHAR(20)
                    DECLARE @existingperson NVARCHAR(2000)
                    DECLARE @count INT
                    DECLARE @renyuan NVARCHAR(2000)
                    
                    declare @recordid NVARCHAR(50)
                    declare @B00 NVARCHAR(50) 
                    set @recordid = '" + EscapeSqlValue(recordid) + @"'
                    set @B00 = '" + EscapeSqlValue(b00) + @"'
                     
                                IF EXISTS (select * from tempdb.dbo.sysobjects where id = object_id(N'tempdb..#temp_ZhiWu_RenYuan') and type='U'         )
                    				DROP TABLE #temp_ZhiWu_RenYuan;
                                CREATE TABLE #temp_ZhiWu_RenYuan
                                (
                                    zhiwu nvarchar(2000),
                                    renyuan nvarchar(2000)
                                )
                     
                    SELECT @ZhiWu_PeiZhi_info=ZhiWu_PeiZhi_info
                    	, @ZhiWu_PeiZhi_condition=ZhiWu_PeiZhi_condition
                    	, @RenYuan_PeiZhi_info=RenYuan_PeiZhi_info
                    	, @RenYuan_PeiZhi_condition=RenYuan_PeiZhi_condition
                    	, @B09_Dmcod=B09_Dmcod
                    	, @Style=Style  
                    	, @classtype=classtype
                        FROM dbo.B09_PeiZhi
                        WHERE functiontype ='BZFXB' AND classtype='XYRY' AND Template='SJDW'  AND recordid = @recordid
                        ORDER BY P_Order
                    
                    
                        SET @renyuan=''
                        SET @count=0
                        IF(@classtype='XYRY')
                    	BEGIN
                            IF(@Style='bold')
                    			SET @ZhiWu_PeiZhi_info=@ZhiWu_PeiZhi_info
                            IF(ISNULL(@B09_Dmcod,'')<>'')
                    		BEGIN
                                --现有人员和空缺不加职级（正副级）
                                SELECT @renyuan=@renyuan+A0101+'（'+SUBSTRING(A01_A0107,3,5)+case when ISNULL(BJXA0230,'')<>'' then '，'+case  BJXA0230   when '10' then '兼' when '11' then'军转' else   dmcpt end else '' end +'）'+'<br>', @count=COUNT(a00) OVER(PARTITION BY   A0201B   )
                                FROM(SELECT DISTINCT A01.A00, A0101, A01_A0107, BJXA0230, dmcpt, A02_Order, a02.A0201B
                                    FROM a01
                                        INNER JOIN A02 ON dbo.A01.A00 = dbo.A02.A00 AND A02.A0255=1
                                        INNER JOIN dbo.A01_Function ON A01_Function.A00 = A01.A00
                                        INNER JOIN dbo.A02_Function ON A02_Function.A00 = A01.A00 AND A02_Function.A0201B=@B00
                                        INNER JOIN a01_jb03_r ON dbo.A01.A00 = dbo.A01_JB03_R.A00
                                        left join BJ120 on BJXA0230=bj120.Dmcod
                                    WHERE 1=1 AND A0215B=@B09_Dmcod and a01_jb03_r.Dmcod in ('01','02','57')
                                        AND A02.A0201B=@B00 AND bjxa0109='1' and ISNULL(BJXA0201C,'')=''  --AND A0221 IN ('0121','0122')    --AND  BJXA0203='1'
                    				)T
                                ORDER BY A02_Order
                                if(@count>0)
                    			begin
                                    SET @existingperson = REPLACE( @ZhiWu_PeiZhi_info ,'$count',ISNULL(@count,0))
                    									+REPLACE(@RenYuan_PeiZhi_info,'$renyuan',@renyuan)
                    
                    				insert into #temp_ZhiWu_RenYuan
                    				select REPLACE( @ZhiWu_PeiZhi_info ,'$count名',''),REPLACE(@RenYuan_PeiZhi_info,'$renyuan',@renyuan)
                    				
                                end
                            END 
                    		ELSE 
                    		BEGIN
                                IF EXISTS (select *
                                from tempdb.dbo.sysobjects
                                where id = object_id(N'tempdb..#tempB09_PeiZhi_Count') and type='U')
                    								DROP TABLE #tempB09_PeiZhi_Count;
                                CREATE TABLE #tempB09_PeiZhi_Count
                                (
                                    pcount int
                                )
                                IF EXISTS (select * from tempdb.dbo.sysobjects where id = object_id(N'tempdb..#tempB09_PeiZhi_RenYuan') and type='U')
                    				DROP TABLE #tempB09_PeiZhi_RenYuan;
                                CREATE TABLE #tempB09_PeiZhi_RenYuan
                                (
                                    renyuan nvarchar(2000)
                                )
                    			
                                SET @ZhiWu_PeiZhi_condition=REPLACE(@ZhiWu_PeiZhi_condition,'$B00',REPLACE(@B00,'''',''''''))
                                SET @RenYuan_PeiZhi_condition=REPLACE(@RenYuan_PeiZhi_condition,'$B00',REPLACE(@B00,'''',''''''))
                                EXEC (@ZhiWu_PeiZhi_condition)
                                EXEC (@RenYuan_PeiZhi_condition)
                                if(@RenYuan_PeiZhi_info='<b>由市领导$renyuan同志兼任</b>')
                     			begin
                                    SET @existingperson =  
                    					REPLACE(@ZhiWu_PeiZhi_info,'$count',ISNULL((SELECT pcount FROM #tempB09_PeiZhi_Count),0))
                    					+REPLACE(@RenYuan_PeiZhi_info,'$renyuan',ISNULL((SELECT renyuan FROM #tempB09_PeiZhi_RenYuan),'无 '))
                    					
                    				insert into #temp_ZhiWu_RenYuan
                    				select REPLACE( @ZhiWu_PeiZhi_info ,'$count名',''),REPLACE(@RenYuan_PeiZhi_info,'$renyuan',ISNULL((SELECT renyuan    FROM #tempB09_PeiZhi_RenYuan),'无'))
                                end
                                if ((SELECT pcount FROM #tempB09_PeiZhi_Count)>0)
                     			begin
                                    SET @existingperson = 
                    					REPLACE(@ZhiWu_PeiZhi_info,'$count',ISNULL((SELECT pcount FROM #tempB09_PeiZhi_Count),0))
                    					+REPLACE(@RenYuan_PeiZhi_info,'$renyuan',ISNULL((SELECT renyuan FROM #tempB09_PeiZhi_RenYuan),'无 '))
                    					
                    				insert into #temp_ZhiWu_RenYuan
                    				select REPLACE(@ZhiWu_PeiZhi_info,'$count名',''),REPLACE(@RenYuan_PeiZhi_info,'$renyuan',ISNULL((SELECT renyuan     FROM #tempB09_PeiZhi_RenYuan),'无'))
                                end
                            END
                        END
                    
                     
                    	select * from #temp_ZhiWu_RenYuan";
            // The EXEC branch inserts a row for the exact 由市领导 text even with no count, using 无
            // when no person text was produced. It inserts another row when the count is above 0.
            // Only the first result row is read, and the result's zhiwu column has $count名
            // removed.
            DataTable dt = new DataTable();
            dt = DataSource.ExecuteQuery(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                strPositions = dt.Rows[0][0].ToString();
                strPersons = dt.Rows[0][1].ToString();
            }
        }

        /// <summary>
        /// 将人员字符串拆分为 姓名-备注 
        /// </summary>
        /// <param name="strPersons"></param>
        /// <returns></returns>
        private Dictionary<string, string> Get_SplitedPersons(string strPersons)
        {
            // Splits the person text into name and remark. After the <b> tags are removed, <br>
            // becomes ; and the text is split on ;, so a ; already in the text also splits it.
            // N1（x）<br>N2（y，z）<br> gives N1 with （x） and N2 with （y，z）, and the empty tail is
            // skipped.
            Dictionary<string, string> dicPersons = new Dictionary<string, string>();
            strPersons = strPersons.Replace("<b>", "").Replace("</b>", "");
            string[] arrPersons = new string[] { strPersons };
            if (strPersons.Contains("<br>"))
            {
                arrPersons = strPersons.Replace("<br>", ";").Split(';');
            }
            if (arrPersons.Length != 0)
            {
                foreach (string person in arrPersons)
                {
                    if (string.IsNullOrEmpty(person))
                    {
                        continue;
                    }
                    // The remark runs from the first （ to the first ） inclusive, so a part with （
                    // but no ） throws. A repeated name throws on Add.
                    if (person.Contains("（"))
                    {
                        dicPersons.Add(person.Substring(0, person.IndexOf("（")), person.Substring(person.IndexOf("（"), person.IndexOf("）") - person.IndexOf("（") + 1));
                    }
                    else
                    {
                        // Text without （, such as the 由市领导 sentence, becomes a key with an empty
                        // remark.
                        dicPersons.Add(person, "");
                    }
                }
            }
            return dicPersons;
        }

        /// <summary>
        /// 获取职位配置的内容
        /// </summary>
        /// <param name="b00"></param>
        /// <param name="recordid"></param>
        /// <returns></returns>
        private DataTable GetPositionConfigrationContent(string b00, string recordid)
        {
            // Rebuilds the post list of one configuration row for the edit form from what its save
            // stored. The two flags come from marker text: 由市领导 in RenYuan_PeiZhi_info and 中管干部 in
            // RenYuan_PeiZhi_condition. They are passed to the view as the strings checked and
            // unchecked.
            DataTable dt = new DataTable();
            dt.Columns.Add("cno");
            dt.Columns.Add("cdanwei");
            dt.Columns.Add("czhiwuname");
            dt.Columns.Add("czhiwucode");
            dt.Columns.Add("cisSLD");
            dt.Columns.Add("cisZGGB");
            string strDanwei = "";
            string strDmcod = "";
            string sql = @"
                        select * from B09_PeiZhi 
                        where B00 = '" + EscapeSqlValue(b00) + "' and recordid = '" + EscapeSqlValue(recordid) + @"'   
                        order by P_Order";
            string strZhiwuName = "";
            string strCondition = "";
            string strZhiwuCode = "";
            string strIsSLD = "";
            string strIsZGGB = "";
            DataTable dt_Config = new DataTable();
            dt_Config = DataSource.ExecuteQuery(sql);
            // When no row matches, the table is returned with its columns and no rows.
            if (dt_Config != null && dt_Config.Rows.Count > 0)
            {
                if (dt_Config.Rows[0]["RenYuan_PeiZhi_info"] != null)
                {
                    strIsSLD = dt_Config.Rows[0]["RenYuan_PeiZhi_info"].ToString().Contains("由市领导") ? "checked" : "unchecked";
                }
                if (dt_Config.Rows[0]["RenYuan_PeiZhi_condition"] != null)
                {
                    strIsZGGB = dt_Config.Rows[0]["RenYuan_PeiZhi_condition"].ToString().Contains("中管干部") ? "checked" : "unchecked";
                }
                if (dt_Config.Rows[0]["ZhiWu_PeiZhi_info"] != null)
                {
                    // The stored name without $count名 is used only when the condition is empty.
                    // Otherwise the names come from dicBasepositions.
                    strZhiwuName = dt_Config.Rows[0]["ZhiWu_PeiZhi_info"].ToString().Replace("$count名", "");
                    strZhiwuCode = dt_Config.Rows[0]["B09_dmcod"].ToString();
                }
                if (dt_Config.Rows[0]["ZhiWu_PeiZhi_condition"] != null)
                {
                    // The text read here is RenYuan_PeiZhi_condition. The unit text is taken from
                    // a BJXA0201C = '...' comparison. ISNULL(BJXA0201C,'') does not fit that
                    // pattern, so templates without a unit give an empty unit text.
                    strCondition = dt_Config.Rows[0]["RenYuan_PeiZhi_condition"].ToString();
                    if (!string.IsNullOrEmpty(strCondition))
                    {
                        Regex regDanwei = new Regex("BJXA0201C *\\= *'.*?'");
                        Match matchDanwei = regDanwei.Match(strCondition);
                        string strMatched = matchDanwei.Value;
                        Regex regDanweiHead = new Regex("BJXA0201C *\\= *'");
                        strDanwei = regDanweiHead.Replace(strMatched, "").Replace("'", "");
                        // Each quoted run of four letters or digits becomes a row only if it is a
                        // key of dicBasepositions. Other quoted four-character literals in the
                        // condition are dropped by that lookup.
                        Regex regCode = new Regex("'[A-Za-z0-9]{4}'");
                        MatchCollection matchCodes = regCode.Matches(strCondition);
                        for (int i = 0; i < matchCodes.Count; i++)
                        {
                            int danweiCount = 0;
                            if (dicBasepositions.ContainsKey(matchCodes[i].Value.Replace("'", "")))
                            {
                                DataRow dr = dt.NewRow();
                                // cno counts the rows already added, so rows are numbered 1, 2, 3
                                // in the order the codes appear in the condition.
                                dr["cno"] = dt.Rows.Count + 1;
                                dr["cdanwei"] = "";
                                dr["czhiwuname"] = dicBasepositions[matchCodes[i].Value.Replace("'", "")];
                                dr["czhiwucode"] = matchCodes[i].Value.Replace("'", "");
                                dr["cisSLD"] = strIsSLD;
                                dr["cisZGGB"] = strIsZGGB;
                                if (danweiCount == 0)
                                {
                                    danweiCount++;
                                    dr["cdanwei"] = strDanwei;
                                }
                                dt.Rows.Add(dr);
                            }
                        }
                    }
                    else
                    {
                        // An empty condition, as stored by strSQLXSY, gives one row from the
                        // stored name and B09_dmcod.
                        DataRow dr = dt.NewRow();
                        dr["cno"] = dt.Rows.Count + 1;
                        dr["cdanwei"] = "";
                        dr["czhiwuname"] = strZhiwuName;
                        dr["czhiwucode"] = strZhiwuCode;
                        dr["cisSLD"] = strIsSLD;
                        dr["cisZGGB"] = strIsZGGB;
                        dt.Rows.Add(dr);
                    }
                }
                if (dt_Config.Rows[0]["B09_Dmcod"] != null && string.IsNullOrEmpty(strDmcod))
                {
                    strDmcod = dt_Config.Rows[0]["B09_Dmcod"].ToString();
                }
            }
            return dt;
        }

        /// <summary>
        /// 获取职务代码与名称的对照
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetZB08Dictionary()
        {
            // DISTINCT works over both columns, so a dmcod listed with two different dmcpt values
            // reaches Add twice and throws.
            string sql = " select distinct dmcod,dmcpt from ZB08 ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            Dictionary<string, string> dic = ConvertDataTableToDictionary(dt, 0, 1);
            return dic;
        }

        public static Dictionary<string, string> ConvertDataTableToDictionary(DataTable dt, int columnindex_key, int columnindex_value)
        {
            // A null table gives an empty dictionary. Rows with an empty key are skipped, values
            // are stored through ToString so a database null becomes an empty string, and a
            // repeated key throws from Add.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (dt != null)
            {
                if (dt.Columns[columnindex_key] == null || dt.Columns[columnindex_value] == null)
                {
                    return null;
                }
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i][columnindex_key] == null || string.IsNullOrEmpty(dt.Rows[i][columnindex_key].ToString()))
                    {
                        continue;
                    }
                    dic.Add(dt.Rows[i][columnindex_key].ToString(), dt.Rows[i][columnindex_value].ToString());
                }
            }
            return dic;
        }

        private int GetMaxPorderInb09_peizhi(string b00)
        {
            // MAX over no rows returns a null whose text does not parse. A unit without
            // configuration rows therefore gives 0, and its first new row gets P_Order 1.
            int maxPorder = 0;
            string sql = " select max(p_order) from b09_peizhi where b00 = '" + EscapeSqlValue(b00) + "' ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                int.TryParse(dt.Rows[0][0].ToString(), out maxPorder);
            }
            return maxPorder;
        }

        private int GetPorderInB09_peizhi(string b00, string recordid)
        {
            // Returns 0 when the row is not found or its P_Order is null.
            int porder = 0;
            string sql = " select p_order from b09_peizhi where b00 = '" + EscapeSqlValue(b00) + "' and recordid = '" + EscapeSqlValue(recordid) + "' ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                int.TryParse(dt.Rows[0][0].ToString(), out porder);
            }
            return porder;
        }

        private bool DeleteFromB09_peizhi(string b00, string recordid)
        {
            bool rBool = true;
            string sql = " delete  from b09_peizhi where 1=1 ";
            // When both filters are empty it returns false before anything runs, so the statement
            // never goes out with only 1=1. Both arguments must be non-null because they are
            // trimmed. False is also returned when the delete throws.
            if (string.IsNullOrEmpty(b00.Trim()) && string.IsNullOrEmpty(recordid.Trim()))
            {
                return false;
            }
            // Each non-empty argument adds its own filter, so passing both deletes only rows that
            // match both.
            if (!string.IsNullOrEmpty(b00.Trim()))
            {
                sql += " and b00 = '" + EscapeSqlValue(b00.Trim()) + "' ";
            }
            if (!string.IsNullOrEmpty(recordid.Trim()))
            {
                sql += " and recordid = '" + EscapeSqlValue(recordid.Trim()) + "' ";
            }
            try
            {
                DataSource.ExecuteNonQuery(sql);
            }
            catch
            {
                rBool = false;
            }
            return rBool;
        }

        private bool Save_AuditedPosition(string b00, string cod, string count)
        {
            bool rBool = true;
            int maxID = 0;
            // IDs continue from the unit's highest. A unit with IDs up to 4 gets 5, and an empty
            // unit gets 1 because the null maximum does not parse.
            string strMaxSql = " select max(id) from b09 where b00 = '" + EscapeSqlValue(b00) + "' ";
            DataTable dt = DataSource.ExecuteQuery(strMaxSql);
            if (dt != null && dt.Rows.Count > 0)
            {
                int.TryParse(dt.Rows[0][0].ToString(), out maxID);
            }
            // The new row gets a fresh Guid as its record id. The code and count go in as quoted
            // literals exactly as posted, after quote doubling.
            string sql = " insert into  b09  (b00,recordid,id,b0901b,b0911) values ( '" + EscapeSqlValue(b00) + "' , '" + Guid.NewGuid() + "' , '" + (maxID + 1).ToString() + "', '" + EscapeSqlValue(cod) + "', '" + EscapeSqlValue(count) + "') ";
            try
            {
                DataSource.ExecuteNonQuery(sql);
            }
            catch
            {
                rBool = false;
            }
            return rBool;
        }

        private bool DeleteFromB09(string b00, string recordid)
        {
            bool rBool = true;
            // Builds its filters the same way as DeleteFromB09_peizhi, applied to B09. Execute
            // passes only a recordid.
            string sql = " delete  from b09 where 1=1 ";
            if (string.IsNullOrEmpty(b00.Trim()) && string.IsNullOrEmpty(recordid.Trim()))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(b00.Trim()))
            {
                sql += " and b00 = '" + EscapeSqlValue(b00.Trim()) + "' ";
            }
            if (!string.IsNullOrEmpty(recordid.Trim()))
            {
                sql += " and recordid = '" + EscapeSqlValue(recordid.Trim()) + "' ";
            }
            try
            {
                DataSource.ExecuteNonQuery(sql);
            }
            catch
            {
                rBool = false;
            }
            return rBool;
        }

        private string GetDepartmentNameByB00(string b00)
        {
            // Returns an empty string when the unit has no B01 row. A null B0104 also gives an
            // empty string.
            string strName = "";
            DataTable dt = new DataTable();
            string sql = " select top 1 B0104 from b01 where b00 = '" + EscapeSqlValue(b00) + "'";
            dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0 && dt.Rows[0][0] != null)
            {
                strName = dt.Rows[0][0].ToString();
            }
            return strName;
        }

    }
}
