using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Snippets;

namespace TordeNo
{
	class ConsoleMessage
	{
	public int insertionTime;
	public string message;
	};
	
	static class GameConsole
	{
	static List<ConsoleMessage> messageList = new List<ConsoleMessage>();
	static int MessageOnScreenTime = 5000;
	static int MessageFadeoutTime = 500;
	
	public static void clear()
	{
		messageList.Clear();
	}
	
	public static void addMessage(string msg, bool forceDuplicationIfNeeded = false)
	{
		if (! forceDuplicationIfNeeded)
		if (messageList.Count() > 0)
		if (msg == messageList[messageList.Count()-1].message)
		{
			messageList[messageList.Count()-1].insertionTime = g.tordeNoTime.totalMilis;
			return;
		}
		
		messageList.Add(new ConsoleMessage{message = msg, insertionTime = g.tordeNoTime.totalMilis});
	}
	
	private static void update(TordeNoTime kgt)
	{
		for (int i = messageList.Count()-1; i >= 0 ; i--)
		{
			float alpha = calculateAlpha(messageList[i]);
			if (alpha == 0)
				messageList.RemoveAt(i);
		}
		
	}
	
	private static float calculateAlpha(ConsoleMessage msg)
	{
		if (g.tordeNoTime.totalMilis - msg.insertionTime >= MessageOnScreenTime)
			return 0;
		if (g.tordeNoTime.totalMilis - msg.insertionTime < MessageOnScreenTime-MessageFadeoutTime)
			return 1;
			
		int deltaFromInit = g.tordeNoTime.totalMilis - msg.insertionTime - (MessageOnScreenTime-MessageFadeoutTime);
		return 1 - (float)deltaFromInit/(float)MessageFadeoutTime;
	}
	
	public static void draw(TordeNoTime kgt)
	{
		update(kgt);
		
		int y = 84; //For phones
		
		#if PC
		y = 4;
		#else
		if (g.cfg.noAdvertsPurchased)
			y = 4;
		#endif
		
		
		for (int i = 0; i < messageList.Count(); i++)
		{
			float alpha = calculateAlpha(messageList[i]);
			g.defaultFont.setAlpha(alpha);
			g.defaultFont.print(g.spriteBatch, 8, y, messageList[i].message, PrintFlags.Alpha);
			y += 24;
		}
		
	}
	}//GameConsole
}
