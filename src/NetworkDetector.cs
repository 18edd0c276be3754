using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;

/*
 * Détecteur de carte réseau de la plateforme
 * Fonctionne avec les events de changements d'état des interfaces.
 * Le rafraichissement d'état force le spam des events pour mettre un état en mode CALLBACK
 */
public class NetworkDetector
{
    private List<System.Action<NetworkCard>> onChangeListeners = new List<System.Action<NetworkCard>>();
    internal string mobileNetworkType = null;
    private List<NetworkCard> connectedNetworkCards = new List<NetworkCard>();
    private List<string> availablesInterfaces = new List<string>();

    public NetworkDetector()
    {
    }

    public void start()
    {
        refreshInterfaces();
    }

    private void scanEthInterfaces()
    {
        NetworkCard networkCard = NetworkUtils.GetCurrentNetworkCard();
        if (networkCard != null)
            connectedNetworkCards.Add(networkCard);
    }

    /**
    * Scanne les interfaces Wifi
    */
    private void scanWlanInterfaces()
    {
        NetworkCard networkCard = new NetworkCard();
        networkCard.Ip = NetworkUtils.GetLocalIPAddress();
        if(networkCard.Name != null)
            connectedNetworkCards.Add(networkCard);
    }

    /**
     * Désactive les events d'état des interfaces
     */

    private void unregisterListeners()
    {
    }

    /**
     * Force le spam des events de connexion des cartes.
     * Permet d'obtenir l'état des cartes
     */
    public void refreshInterfaces()
    {
        Debug.Log("Refreshing interfaces");

        connectedNetworkCards.Clear();
        scanWlanInterfaces();
        scanEthInterfaces();
        foreach (System.Action<NetworkCard> action in onChangeListeners)
        {
            action(connectedNetworkCards.Count > 0 ? connectedNetworkCards[0] : null);
        }
    }

    public bool hasConnectedNetwork()
    {
        return connectedNetworkCards.Count > 0;
    }

    public NetworkCard getConnectedNetwork()
    {
        if(connectedNetworkCards.Count > 0)
            return connectedNetworkCards[0];
        return null;
    }

    public List<NetworkCard> getConnectedNetworkList()
    {
        return connectedNetworkCards;
    }

    public void addOnChangeListener(System.Action<NetworkCard> onChangeListener)
    {
        onChangeListeners.Add(onChangeListener);
    }

    public void removeOnChangeListener(System.Action<NetworkCard> onChangeListener)
    {
        onChangeListeners.Remove(onChangeListener);
    }

    public void stop()
    {
        unregisterListeners();
    }
}
