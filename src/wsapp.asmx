<%@ WebService Language="C#" Class="cabbywsapp.wsapp" %>
