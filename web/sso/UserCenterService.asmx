<%@ WebService Class="SsoUserCenter.UserCenterService, SsoUserCenter" %>
