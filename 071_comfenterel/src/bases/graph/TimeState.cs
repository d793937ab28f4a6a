/*
 * Draws a state timeline in which each series is a horizontal lane and each state interval is a
 * filled bar from its begin time to its end time on a date axis. The axis values come from
 * DrawGantt.createCoorValue. The layout helpers and adjustCoorInset must run before graphRect is
 * fixed. For each series, graphData under the series name holds three parallel lists of state,
 * begin and end. The state's position in the category list picks the bar colour.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;

namespace com.fenterel.bases.graph
{
  public class TimeState : DrawBase
  {

   internal GraphParam gp; 
  public TimeState( GraphParam graphParam)
  {
    this.gp = graphParam;
  }

  public virtual void  drawGraph(StringBuilder sb, String link, String target)
  {
    gp.coorWidth = 0;
    gp.baseValue = 0;
    
    gp.initGraphInset();  		//初始化图形的坐标值	

    DrawGantt.createCoorValue( gp); //设置其他坐标

    StatisticGraph.drawLegend( sb, link, target,gp);

    StatisticGraph.drawTitle( gp);
    StatisticGraph.drawLabel( gp);
    StatisticGraph.keepGraphSpace( gp);

    // With no axis values, only the legend, title and labels are drawn.
    if( gp.coorValue.Count == 0) return;
    gp.adjustCoorInset();
    gp.graphRect = new Rectangle( gp.leftInset, gp.topInset,
      gp.graphWidth - gp.leftInset - gp.rightInset,
      gp.graphHeight - gp.topInset - gp.bottomInset);
    if( gp.graphRect.Width < 10 || gp.graphRect.Height < 10) return;


    // Both spacings use integer division before becoming double: height 300 with 2 series puts
    // lanes 100 pixels apart, at 100 and 200 above the bottom.
    double dHeight =  gp.graphRect.Height/(gp.series.Count+1);	//水平间距
    double dWidth = gp.graphRect.Width /(gp.coorValue.Count );		//垂直间距

    int x=0,y=0;
    this.gp.gRect1 = new Rectangle( gp.graphRect.Location, gp.graphRect.Size);
    this.gp.gRect2 = new Rectangle( gp.graphRect.Location, gp.graphRect.Size);
    StatisticGraph.drawGraphRect( gp);
    // 显示坐标值
    for(int i=0; i<gp.tickNum; i++){
      StatisticGraph.drawGridLineV( gp, dWidth, i);
      String str = gp.coorValue[ i].ToString();
      SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize( str));

      x = (int)(gp.graphRect.X + i*dWidth - DrawBase_Fields.TR.Width/2);
      y = gp.graphRect.Y + gp.graphRect.Height + gp.tickLen +DrawBase_Fields.TR.Height ;

      gp.GFV_XLABEL.outText( x,y+20, str);
    }
    // 显示 series 值
   
    for(int i=1; i<=gp.series.Count; i++){
      String str = gp.series[i-1].ToString();
      SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize( str));

      x = gp.graphRect.X - DrawBase_Fields.TR.Width - gp.tickLen;
      // Adding half the label height centres the label on the lane, since outTextY takes y as the
      // bottom edge.
      y = (int)(gp.graphRect.Y + gp.graphRect.Height - i* dHeight + DrawBase_Fields.TR.Height/2);
      gp.GFV_YLABEL.outTextY( x,y, str);
      gp.g.DrawLine( SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.graphRect.X-gp.tickLen,(int)( gp.graphRect.Y + gp.graphRect.Height - i*dHeight), gp.graphRect.X, (int)(gp.graphRect.Y + gp.graphRect.Height - i*dHeight) );



      ArrayList[] graphData = (ArrayList[])gp.graphData.get_Renamed( str);

      // 状态值的时候，Object1:状态名,Object2:开始时间 Object3:结束时间(注:状态通过类别体现)
      // 反正DrawGantt,需要明确的开始时间和结束时间
      for(int j=0; j<graphData[ 0].Count; j++){
        Object oState = graphData[ 0][ j];
        Object oBegin = graphData[ 1][ j];
        Object oEnd = graphData[ 2][ j];

        int iBeginX = StatisticGraph.calcDateX( gp, oBegin.ToString(), dWidth);
        int iEndX = StatisticGraph.calcDateX( gp, oEnd.ToString(), dWidth);


        int[] xcoor = new int[] {iBeginX, iBeginX, iEndX, iEndX};
        // The corners run bottom-left, top-left, top-right, bottom-right, giving a bar stateH tall
        // centred on the lane line.
        int[] ycoor = new int[] {(int)(gp.graphRect.Y + gp.graphRect.Height - i*dHeight + gp.stateH/2), (int)(gp.graphRect.Y + gp.graphRect.Height - i*dHeight - gp.stateH/2), (int)(gp.graphRect.Y + gp.graphRect.Height - i*dHeight -gp.stateH/2), (int)(gp.graphRect.Y + gp.graphRect.Height - i*dHeight + gp.stateH/2)};

        Color color = this.getStateColor(oState );

        StatisticGraph.setPaint( gp, xcoor[0], ycoor[1], xcoor[2] - xcoor[0], ycoor[0]-ycoor[1] , ref color, false );
        gp.g.FillPath( SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xcoor, ycoor, 4));

        SupportClass.GraphicsManager.manager.SetColor(gp.g, gp.lineColor);
        gp.g.DrawPath( SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xcoor, ycoor, 4));

      }

    }

    // The left axis line is drawn last, over any bar that touches it.
    SupportClass.GraphicsManager.manager.SetColor(gp.g, gp.coorColor);
    gp.g.DrawLine( SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.graphRect.X, gp.graphRect.Y,gp.graphRect.X, gp.graphRect.Y+gp.graphRect.Height );

  }

  /// <summary>
  /// Searches category in order; a state that matches nothing passes category.Count to getColor.
  /// </summary>
  private Color getStateColor( Object oState)
  {
    int i = 0;
    for(i=0; i<gp.category.Count; i++){
      Object o = gp.category[ i];
      if( o.Equals( oState)){
        break;
      }
    }
    return gp.getColor( i );
  }

}
}
