/*
 * A small replacement for the RakNet networking library, written for this project.
 * It offers only what XNetwork/src/Module.cs declares: a peer on one UDP socket with a
 * thread of its own, reached through NativeInvoke (a method number and a block of arguments).
 * It connects peers, answers the unconnected ping used to find hosts with a stored answer,
 * sends data to one connection or to all (cut into pieces of FRAG bytes and joined again on the
 * other side), and reports new, accepted, failed, closed and lost connections. There is no
 * resending of lost data: loopback and a quiet LAN are what it is made for.
 */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <netdb.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

/* NativeInvoke method numbers; XNetwork's PeerMethod keeps the same order. */
enum { STARTUP, CONNECT, PING, SET_OFFLINE_PING_RESPONSE, SEND, RECEIVE, CLOSE_CONNECTION, SHUTDOWN };
/* Notices handed out by RECEIVE (0: nothing waiting); XNetwork's PeerNotice keeps the same order. */
enum { ID_CONNECTION_REQUEST_ACCEPTED = 1, ID_CONNECTION_ATTEMPT_FAILED, ID_NO_FREE_INCOMING_CONNECTIONS,
	ID_NEW_INCOMING_CONNECTION, ID_DISCONNECTION_NOTIFICATION, ID_CONNECTION_LOST, ID_PONG, ID_USER_PACKET };
/* The first byte of every datagram. */
enum { W_CONNECT = 1, W_ACCEPT, W_FULL, W_DISCONNECT, W_KEEPALIVE, W_PING, W_PONG, W_DATA };

#define FRAG 1400            /* data bytes per datagram */
#define RETRY_MS 250         /* connection requests are repeated this often ... */
#define CONNECT_MS 3000      /* ... until this long has passed */
#define KEEPALIVE_MS 1000    /* a quiet connection sends a keep-alive this often */
#define TIMEOUT_MS 10000     /* a connection silent this long is lost */

typedef struct { struct sockaddr_in addr; char name[32]; int state; /* 0 free, 1 connecting, 2 connected */
	long start, heard, sent; unsigned char *part; unsigned partLen, partNext, partCount; } Conn;
typedef struct Notice { struct Notice *next; int id; char name[32]; unsigned len; unsigned char data[]; } Notice;
typedef struct { int fd, running, maxConn; pthread_t thread; pthread_mutex_t lock; Conn *conns;
	Notice *head, *tail; unsigned char *pong; unsigned pongLen; } Peer;
typedef struct { unsigned char *data; unsigned bitsUsed, bitsAllocated; } BitStream;

static long now(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec * 1000L + t.tv_nsec / 1000000;
}

static void nameOf(const struct sockaddr_in *a, char *name)
{
	char ip[INET_ADDRSTRLEN];
	inet_ntop(AF_INET, &a->sin_addr, ip, sizeof ip);
	snprintf(name, 32, "%s:%d", ip, ntohs(a->sin_port));
}

static int resolve(const char *host, int port, struct sockaddr_in *a)
{
	struct addrinfo hints = { 0 }, *res;
	hints.ai_family = AF_INET;
	hints.ai_socktype = SOCK_DGRAM;
	if (getaddrinfo(host, NULL, &hints, &res) != 0)
		return 0;
	*a = *(struct sockaddr_in *)res->ai_addr;
	a->sin_port = htons(port);
	freeaddrinfo(res);
	return 1;
}

static void notify(Peer *p, int id, const char *name, const void *data, unsigned len)
{
	Notice *n = malloc(sizeof *n + len);
	n->next = NULL;
	n->id = id;
	strcpy(n->name, name);
	n->len = len;
	memcpy(n->data, data, len);
	if (p->tail) p->tail->next = n; else p->head = n;
	p->tail = n;
}

static void put(Peer *p, Conn *c, const void *d, unsigned len)
{
	sendto(p->fd, d, len, 0, (struct sockaddr *)&c->addr, sizeof c->addr);
	c->sent = now();
}

static void putByte(Peer *p, Conn *c, unsigned char b) { put(p, c, &b, 1); }

static void drop(Peer *p, Conn *c, int id)
{
	if (id) notify(p, id, c->name, NULL, 0);
	free(c->part);
	memset(c, 0, sizeof *c);
}

static Conn *find(Peer *p, const struct sockaddr_in *a)
{
	for (int i = 0; i < p->maxConn; i++)
		if (p->conns[i].state && p->conns[i].addr.sin_addr.s_addr == a->sin_addr.s_addr &&
		    p->conns[i].addr.sin_port == a->sin_port)
			return &p->conns[i];
	return NULL;
}

static Conn *openConn(Peer *p, const struct sockaddr_in *a, int state)
{
	for (int i = 0; i < p->maxConn; i++)
		if (!p->conns[i].state) {
			Conn *c = &p->conns[i];
			c->addr = *a;
			nameOf(a, c->name);
			c->state = state;
			c->start = c->heard = now();
			return c;
		}
	return NULL;
}

static void sendData(Peer *p, Conn *c, const unsigned char *d, unsigned len)
{
	unsigned char b[5 + FRAG];
	unsigned count = len ? (len + FRAG - 1) / FRAG : 1;
	for (unsigned i = 0; i < count; i++) {
		unsigned n = len - i * FRAG < FRAG ? len - i * FRAG : FRAG;
		b[0] = W_DATA;
		b[1] = i >> 8; b[2] = i;
		b[3] = count >> 8; b[4] = count;
		memcpy(b + 5, d + i * FRAG, n);
		put(p, c, b, 5 + n);
	}
}

/* One datagram from address a. Called with the lock held. */
static void handle(Peer *p, const unsigned char *b, unsigned n, const struct sockaddr_in *a)
{
	Conn *c = find(p, a);
	char name[32];
	if (c) c->heard = now();
	switch (b[0]) {
	case W_PING:
		if (p->pongLen) {
			unsigned char r[1 + p->pongLen];
			r[0] = W_PONG;
			memcpy(r + 1, p->pong, p->pongLen);
			sendto(p->fd, r, sizeof r, 0, (const struct sockaddr *)a, sizeof *a);
		}
		break;
	case W_PONG:
		nameOf(a, name);
		notify(p, ID_PONG, name, b + 1, n - 1);
		break;
	case W_CONNECT:
		if (c && c->state == 2)
			putByte(p, c, W_ACCEPT);
		else if (!c && (c = openConn(p, a, 2))) {
			putByte(p, c, W_ACCEPT);
			notify(p, ID_NEW_INCOMING_CONNECTION, c->name, NULL, 0);
		} else if (!c) {
			unsigned char full = W_FULL;
			sendto(p->fd, &full, 1, 0, (const struct sockaddr *)a, sizeof *a);
		}
		break;
	case W_ACCEPT:
		if (c && c->state == 1) {
			c->state = 2;
			notify(p, ID_CONNECTION_REQUEST_ACCEPTED, c->name, NULL, 0);
		}
		break;
	case W_FULL:
		if (c && c->state == 1) drop(p, c, ID_NO_FREE_INCOMING_CONNECTIONS);
		break;
	case W_DISCONNECT:
		if (c && c->state == 2) drop(p, c, ID_DISCONNECTION_NOTIFICATION);
		break;
	case W_DATA:
		if (c && c->state == 2 && n >= 5) {
			unsigned i = b[1] << 8 | b[2], count = b[3] << 8 | b[4];
			if (i == 0) {
				free(c->part);
				c->part = malloc(count * FRAG);
				c->partLen = c->partNext = 0;
				c->partCount = count;
			}
			if (!c->part || i != c->partNext || count != c->partCount)
				break; /* a piece went missing: the rest of this message is dropped */
			memcpy(c->part + c->partLen, b + 5, n - 5);
			c->partLen += n - 5;
			if (++c->partNext == count) {
				notify(p, ID_USER_PACKET, c->name, c->part, c->partLen);
				free(c->part);
				c->part = NULL;
			}
		}
		break;
	}
}

static void *run(void *arg)
{
	Peer *p = arg;
	unsigned char b[8 + FRAG];
	while (p->running) {
		struct pollfd pf = { p->fd, POLLIN, 0 };
		struct sockaddr_in a;
		socklen_t al;
		ssize_t n;
		poll(&pf, 1, 10);
		pthread_mutex_lock(&p->lock);
		while (al = sizeof a, (n = recvfrom(p->fd, b, sizeof b, MSG_DONTWAIT, (struct sockaddr *)&a, &al)) > 0)
			handle(p, b, n, &a);
		long t = now();
		for (int i = 0; i < p->maxConn; i++) {
			Conn *c = &p->conns[i];
			if (c->state == 1 && t - c->start > CONNECT_MS) drop(p, c, ID_CONNECTION_ATTEMPT_FAILED);
			else if (c->state == 1 && t - c->sent > RETRY_MS) putByte(p, c, W_CONNECT);
			else if (c->state == 2 && t - c->heard > TIMEOUT_MS) drop(p, c, ID_CONNECTION_LOST);
			else if (c->state == 2 && t - c->sent > KEEPALIVE_MS) putByte(p, c, W_KEEPALIVE);
		}
		pthread_mutex_unlock(&p->lock);
	}
	return NULL;
}

static void shutdownPeer(Peer *p)
{
	if (!p->running) return;
	p->running = 0;
	pthread_join(p->thread, NULL);
	for (int i = 0; i < p->maxConn; i++)
		if (p->conns[i].state == 2) putByte(p, &p->conns[i], W_DISCONNECT);
	for (int i = 0; i < p->maxConn; i++) drop(p, &p->conns[i], 0);
	close(p->fd);
	free(p->conns);
	p->conns = NULL;
	while (p->head) {
		Notice *n = p->head;
		p->head = n->next;
		free(n);
	}
	p->tail = NULL;
}

static int startup(Peer *p, int maxConn, int port)
{
	struct sockaddr_in a = { 0 };
	int on = 1, size = 1 << 20;
	p->fd = socket(AF_INET, SOCK_DGRAM, 0);
	setsockopt(p->fd, SOL_SOCKET, SO_BROADCAST, &on, sizeof on);
	setsockopt(p->fd, SOL_SOCKET, SO_RCVBUF, &size, sizeof size);
	a.sin_family = AF_INET;
	a.sin_port = htons(port);
	if (bind(p->fd, (struct sockaddr *)&a, sizeof a) != 0) {
		close(p->fd);
		return 0;
	}
	p->maxConn = maxConn;
	p->conns = calloc(maxConn, sizeof(Conn));
	p->running = 1;
	pthread_create(&p->thread, NULL, run, p);
	return 1;
}

int NativeInvoke(void *peer, unsigned method, void *args)
{
	Peer *p = peer;
	void **a = args;
	struct sockaddr_in addr;
	Conn *c;
	int r = 1;
	if (method == STARTUP) return startup(p, (int)(intptr_t)a[0], (int)(intptr_t)a[1]);
	if (!p->running) return 0;
	pthread_mutex_lock(&p->lock);
	switch (method) {
	case CONNECT: /* host name, port; the outcome arrives later as a notice */
		if (resolve(a[0], (int)(intptr_t)a[1], &addr) && (c = openConn(p, &addr, 1)))
			putByte(p, c, W_CONNECT);
		else {
			notify(p, ID_CONNECTION_ATTEMPT_FAILED, "", NULL, 0);
			r = 0;
		}
		break;
	case PING: /* host name, port */
		if ((r = resolve(a[0], (int)(intptr_t)a[1], &addr))) {
			unsigned char ping = W_PING;
			sendto(p->fd, &ping, 1, 0, (struct sockaddr *)&addr, sizeof addr);
		}
		break;
	case SET_OFFLINE_PING_RESPONSE: /* data, length */
		free(p->pong);
		p->pongLen = (unsigned)(uintptr_t)a[1];
		p->pong = malloc(p->pongLen);
		memcpy(p->pong, a[0], p->pongLen);
		break;
	case SEND: /* data, length, address, broadcast: to that address, or to all but it */
		for (int i = 0; i < p->maxConn; i++) {
			c = &p->conns[i];
			int match = a[2] && !strcmp(c->name, a[2]);
			if (c->state == 2 && (a[3] ? !match : match))
				sendData(p, c, a[0], (unsigned)(uintptr_t)a[1]);
		}
		break;
	case RECEIVE: /* buffer, capacity, length out, address out (32 bytes); returns the notice */
		if ((r = p->head ? p->head->id : 0)) {
			Notice *n = p->head;
			*(unsigned *)a[2] = n->len;
			strcpy(a[3], n->name);
			if (n->len <= (unsigned)(uintptr_t)a[1]) { /* else it waits for a bigger buffer */
				memcpy(a[0], n->data, n->len);
				if (!(p->head = n->next)) p->tail = NULL;
				free(n);
			}
		}
		break;
	case CLOSE_CONNECTION: /* address, notify */
		for (int i = 0; i < p->maxConn; i++)
			if (p->conns[i].state == 2 && !strcmp(p->conns[i].name, a[0])) {
				if (a[1]) putByte(p, &p->conns[i], W_DISCONNECT);
				drop(p, &p->conns[i], 0);
			}
		break;
	case SHUTDOWN:
		pthread_mutex_unlock(&p->lock);
		shutdownPeer(p);
		return 1;
	}
	pthread_mutex_unlock(&p->lock);
	return r;
}

void *GetRakPeerInterface(void)
{
	Peer *p = calloc(1, sizeof(Peer));
	pthread_mutex_init(&p->lock, NULL);
	return p;
}

void DestroyRakPeerInterface(void *peer)
{
	Peer *p = peer;
	shutdownPeer(p);
	pthread_mutex_destroy(&p->lock);
	free(p->pong);
	free(p);
}

BitStream *BitStreamConstructor(BitStream *bs)
{
	memset(bs, 0, sizeof *bs);
	return bs;
}

void BitStreamDestructor(BitStream *bs) { free(bs->data); }

/* operator new and delete, and strlen, under names C allows; Module.cs maps them by EntryPoint. */
void *RakNet_new(unsigned size) { return malloc(size); }
void RakNet_delete(void *p) { free(p); }
unsigned RakNet_strlen(const char *s) { return strlen(s); }
void Sleep(unsigned ms) { usleep(ms * 1000); }
