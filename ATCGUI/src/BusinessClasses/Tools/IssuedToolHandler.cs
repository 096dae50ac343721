/*
 * Records a batch of tools issued to the current employee in the database, then groups those tools
 * by any status that warns when a tool is issued. HandleIssuedTools reads the location, work order
 * and employee from the mediator. It saves one row per tool, retrying on concurrency conflicts,
 * and then updates each tool's display. When the list is empty or there is no database connection,
 * it saves nothing, logs nothing and returns an empty warning list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlriTra.Common;
using DranoRio;
using DranoRio.DisplayClasses;

namespace ATCGUI.BusinessClasses.Tools
{
  public class IssuedToolStatusCheckResults
  {
    public List<StatusCheckOutWarningInfo> StatusWarningList;
  }
  public class StatusCheckOutWarningInfo
  {
    public StatusTypeDisplay Status;
    public List<BoxToolDisplay> ToolsWithStatus;
  }

  public class IssuedToolHandler
  {
    private MediatorGUI mMediator;

    public IssuedToolHandler(MediatorGUI mediator)
    {
      mMediator = mediator;
    }

   

    public IssuedToolStatusCheckResults HandleIssuedTools(List<BoxToolDisplay> issuedTools, string logEventMessage)
    {
      IssuedToolStatusCheckResults returnVal = new IssuedToolStatusCheckResults();
      if (issuedTools.Count() > 0 && mMediator.DbConnection != null)
      {
        int? parentId = null;
        if(mMediator.CurrentParentLocation != null)
        {
          parentId=mMediator.CurrentParentLocation.ParentId;
        }

        int? childId = null;
        if(mMediator.CurrentChildLocation != null)
        {
          childId=mMediator.CurrentChildLocation.ChildId;
        }

        string workOrder = mMediator.CurrentWorkOrder;
        // One UTC timestamp is shared by every database row and every display update, so they
        // agree.
        DateTime now = DateTime.UtcNow;

        // Each conflict lowers retryCount before HandleOptimisticConcurency decides whether to
        // retry; starting at 5, the first conflict passes 4. When it returns false, the exception
        // is rethrown. Every pass builds a fresh context and re-adds all tools, because the failed
        // context has been disposed.
        int retryCount = 5;
        bool repeatOp = true;
        while(repeatOp)
        {
          repeatOp=false;
          using(AtcBoxEntities entity = new AtcBoxEntities(mMediator.DbConnection))
          {
            foreach (BoxToolDisplay toolDisp in issuedTools)
            {
              IssuedTool issuedTool = new IssuedTool { ToolID = toolDisp.ToolId, DateIssued = now, EmployeeId = mMediator.CurrentEmployee.EmployeeId, ParentId = parentId, ChildId = childId, WorkOrder = workOrder };
              entity.IssuedTools.AddObject(issuedTool);
            }
            try
            {
              entity.SaveChanges();
            }
            catch (System.Data.OptimisticConcurrencyException ex)
            {
              repeatOp = mMediator.HandleOptimisticConcurency(--retryCount, ex);
              if(!repeatOp)
              {
                throw;
              }
            }
          }  //using(AtcBoxEntities entity = new AtcBoxEntities(mMediator.DbConnection))
        }
        // Build/Check the ready/service/calibrate/etc tool warning list
        StatusCheckOutWarningInfo[] statusWarningList = new StatusCheckOutWarningInfo[mMediator.StatusTypeArray.Length];
        // There is one slot per status type, in StatusTypeArray order.
        for (int ii = 0; ii < statusWarningList.Length; ii++)
        {
          StatusCheckOutWarningInfo info = new StatusCheckOutWarningInfo()
          {
            Status = mMediator.StatusTypeArray[ii],
            ToolsWithStatus = new List<BoxToolDisplay>()
          };
          statusWarningList[ii] = info;
        }
        foreach (BoxToolDisplay toolDisp in issuedTools)
        {
          // update the tool info with the issued tool info
          toolDisp.IssueToolToEmployee(mMediator.CurrentEmployee, mMediator.CurrentParentLocation, mMediator.CurrentChildLocation, mMediator.CurrentWorkOrder, now);
          List<InventoryStatusDisplay> results = toolDisp.Statuses.Where(st => st.Status.IssuedWarning).ToList(); // find any ready/service/calibrate/etc that warn when issued
          if (results.Count > 0)
          {
            foreach (InventoryStatusDisplay displayInventory in results)
            {
              // Slots are indexed by Id - 1, so status Id 3 lands in slot 2. This relies on Ids
              // counting from 1 in StatusTypeArray order.
              statusWarningList[displayInventory.Status.Id - 1].ToolsWithStatus.Add(toolDisp);
            }
          }
        }
        // Only statuses with at least one tool are kept. A tool with several warning statuses
        // appears in each of those groups.
        returnVal.StatusWarningList = statusWarningList.Where(bi => bi.ToolsWithStatus.Count > 0).ToList();
        mMediator.CreateLogEventList(LogActions.ToolIssued, issuedTools, logEventMessage);
      }
      else
      {
        returnVal.StatusWarningList = new List<StatusCheckOutWarningInfo>(0);
      }
      return returnVal;
    }


  }
} //namespace ATCGUI.BusinessClasses.Tools
