<%@ WebService Class="DXAService.DXAService, DXAService" %>
